using System;
using System.Data;
using System.IO;

namespace Com.Beltetro.RD.TotalInputElite.TotalInDB
{
	/// <summary>
	/// The theme data: function types, item types (themes), items and skins (wallpapers). Its
	/// tables come from TotalInDB.xsd, which ships beside the program.
	/// </summary>
	public class TotalInDS : DataSet
	{
		public const string SCHEMA_FILE = "TotalInDB.xsd";

		public TotalInDS()
		{
			this.ReadXmlSchema(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SCHEMA_FILE));
		}
	}
}
