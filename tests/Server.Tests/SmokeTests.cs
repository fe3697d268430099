using System;
using Microsoft.Win32;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	public class SmokeTests : TestSandbox
	{
		[Fact]
		public void Registry_is_private()
		{
			new Intelect().PortNumber = 7001;
			Assert.Equal(7001, new Intelect().PortNumber);
			Assert.StartsWith(System.IO.Path.GetTempPath(), Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"));
		}
	}
}
