/*
 * Serves read-only views of the in-memory TotalIn DataSet, either as live tables, as filtered row
 * copies or as XML snapshots. The Guid overloads copy matching rows into an empty clone of a
 * table, so callers get rows detached from TotalIn. The XML and export methods deep-copy TotalIn,
 * swap the Skin, Items and ItemType tables for trimmed versions, drop unwanted tables and
 * serialise the rest. GetTemplateData is the shared helper that gathers the Items rows of one item
 * type for these snapshots. TotalIn starts as null and is protected, so it must be filled before
 * any reader runs. Exceptions raised inside the try blocks are logged and turned into null, empty
 * string, false or an empty table.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Com.Beltetro.RD.TotalInput;

namespace Com.Beltetro.RD.TotalInputElite
{
	public class TotalInDBReadClass
	{
		#region "Constants"

		public const string DBPATH_KEY = "DBPath";
		public const string RegKey = @"SOFTWARE\BELTETRO" ;		
		/// <summary>
		/// Table names inside TotalIn; the snapshot methods remove and re-add tables by these
		/// names, so they must match the dataset's table names exactly.
		/// </summary>
		public const string TB_Items = "Items";
		public const string TB_ItemType = "ItemType";
		public const string TB_FunctionType = "FunctionType";
		public const string TB_SKIN = "Skin";
		/// <summary>
		/// Column names used both as DataRow indexers and inside Select filter strings.
		/// </summary>
		public const string ROW_SKINID = "SkinID";
		public const string ROW_ACTIVE = "Active";
		public const string ROW_SKINNAME = "SkinName";
		public const string ROW_ITEMID = "ItemID";
		public const string ROW_ITEMNAME = "ItemName";
		public const string ROW_ITEMTYPE = "ItemTypeID";
		public const string ROW_FUNCTIONTYPE = "FunctionTypeID";
		public const string ROW_PICTURE = "Picture";
		public const string ROW_FUNCTION = "Function";
		public const string ROW_STARTX = "StartX";
		public const string ROW_STARTY = "StartY";
		public const string ROW_WIDTH = "Width";
		public const string ROW_HIGTHT = "Hight";
		public const string ROW_VISIBLE = "Visible";
		public const string ROW_ORDER = "Order";
		public const string ROW_ITEMTYPENAME = "ItemTypeName";
		public const string ROW_FUNCTIONTYPENAME = "FunctionTypeName";
		public const string ROWDATA_EXECUTE = "Shortcut";
		public const string ROWDATA_VIRTUALKEY = "Virtual Key";
		public const string ROWDATA_TEMPLATE = "Theme";
		/// <summary>
		/// Function type identifiers kept as strings. Items rows whose FunctionTypeID equals
		/// FUNCTIONTYPE_TEMPLATE hold another item type's id in their Function column, which the
		/// theme XML methods follow.
		/// </summary>
		public const string FUNCTIONTYPE_EXECUTE = "BB65E173-AA57-4383-A0A6-909A7F991602";
		public const string FUNCTIONTYPE_VIRTUALKEY = "4A49BE54-9A40-409b-9E84-2DD3F5066C45";
		public const string FUNCTIONTYPE_TEMPLATE = "3E5A5831-77BB-4f88-B04B-1D4502A1C26F";
		public const string ROWDATA_CURRENTCONFIG = "Current Configuration";
		public const string ITEMTYPE_CURRENTCONFIG = "8F0245F4-BB39-47fc-B154-5D85D2DCBC0C" ; 
		
		#endregion

		#region "Private Variable Declaration"

		
		/// <summary>
		/// Sink for every catch block below; only the exception message is written, as an Error
		/// entry.
		/// </summary>
		protected Com.Beltetro.RD.TotalInput.RLog ErrorLog=new Com.Beltetro.RD.TotalInput.RLog ("Total Input Server");
		/// <summary>
		/// Source data for every method. The parameterless getters return its tables by reference,
		/// so callers that edit them change this shared state.
		/// </summary>
		protected DataSet TotalIn = null;
		#endregion

		#region "Construstor & Destructor"

		//Constructor
		public TotalInDBReadClass()
		{
			
		}
		#endregion


		/// <summary>
		/// Returns the live table rather than a copy; the DataTableCollection string indexer yields
		/// null for an unknown name, and a null TotalIn lands in the catch.
		/// </summary>
		public DataTable GetItemTypes()
		{
			try
			{
				return TotalIn.Tables[TB_ItemType];
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}

		/// <summary>
		/// Clone copies only the schema. Each match is copied through ItemArray, and AcceptChanges
		/// marks the copies Unchanged, so the result carries no pending Added rows. A Guid with no
		/// match gives an empty table with the full column set.
		/// </summary>
		public DataTable GetItemTypes(Guid ItemTypeID)
		{
			try
			{
				DataTable dt = TotalIn.Tables[TB_ItemType].Clone();
			
				DataRow[] dr = TotalIn.Tables[TB_ItemType].Select("ItemTypeID='"+ItemTypeID.ToString()+"'");
				
				foreach(DataRow _dr in dr)
				{
					DataRow drow = dt.NewRow();
					drow.ItemArray = _dr.ItemArray;
					dt.Rows.Add(drow);
				}
                dt.AcceptChanges();
				return dt;
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
		}

		public DataTable GetItems()
		{
			try
			{
				return TotalIn.Tables[TB_Items];
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}

		/// <summary>
		/// Same copy pattern as the ItemType overload, keyed on ItemID; more than one row is
		/// returned if several rows share the id.
		/// </summary>
		public DataTable GetItems(Guid ItemID)
		{
			try
			{
				DataTable dt = TotalIn.Tables[TB_Items].Clone();

				DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemID='"+ItemID.ToString()+"'");
				
				foreach(DataRow _dr in dr)
				{
					DataRow drow = dt.NewRow();
					drow.ItemArray = _dr.ItemArray;
					dt.Rows.Add(drow);
				}
                dt.AcceptChanges();
				return dt;
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}

		
		/// <summary>
		/// Builds the start-up snapshot. From three skins with Active 1, 0, 1, only the first
		/// active row in Select order is kept, with Active reset to 0. With no active skin, the
		/// Skin table is written empty.
		/// </summary>
		public string GetThemeInitialize()
		{
			try
			{
				DataSet TotalInTheme = TotalIn.Copy();
				DataRow[] dr =TotalInTheme.Tables[TB_SKIN].Select("Active=1");
                DataTable dtTemp = TotalInTheme.Tables[TB_SKIN].Clone();

                if (dr.Length > 0)
                {
                    DataRow drtemp = dtTemp.NewRow();
                    drtemp.ItemArray = dr[0].ItemArray;
                    drtemp[ROW_ACTIVE] = 0;
                    dtTemp.Rows.Add(drtemp);
                    dtTemp.AcceptChanges();
                }
				// The original Skin table has to be removed before the clone can be added under
				// the same name, because a DataSet rejects two tables with one name.
				TotalInTheme.Tables.Remove(TB_SKIN);
                TotalInTheme.AcceptChanges();

                dtTemp.TableName = TB_SKIN;
                TotalInTheme.Tables.Add(dtTemp);
                TotalInTheme.Tables[TB_SKIN].AcceptChanges();
                TotalInTheme.AcceptChanges();

				// Delete only marks rows; the AcceptChanges below removes them for good, so
				// inactive item types do not appear in the XML at all.
				dr =TotalInTheme.Tables[TB_ItemType].Select("Active=0");
				
				foreach(DataRow ldr in dr)
				{
					ldr.Delete();
				}
				
				TotalInTheme.Tables[TB_ItemType].AcceptChanges();
				// Items and FunctionType are dropped, so this XML holds only the single skin and
				// the active item types.
				TotalInTheme.Tables.Remove(TB_Items);
				TotalInTheme.Tables.Remove(TB_FunctionType);

                TotalInTheme.AcceptChanges();

				return TotalInTheme.GetXml();

			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return String.Empty;
			}
			
		}

		/// <summary>
		/// Returns XML holding only the Items rows of one item type. A fresh typed dataset is
		/// emptied of its four tables so that the filtered copy can be added under the name Items
		/// without a duplicate-name error.
		/// </summary>
		public string GetThemeItems(Guid ItemTypeID)
		{
			try
			{
				DataTable dt = TotalIn.Tables[TB_Items].Clone();
				DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemTypeID='"+ItemTypeID.ToString()+"'");
				
				foreach(DataRow _dr in dr)
				{
					DataRow drow = dt.NewRow();
					drow.ItemArray = _dr.ItemArray;
					dt.Rows.Add(drow);
				}
                dt.AcceptChanges();
                dt.TableName = TB_Items;
				DataSet TotalInTheme = new TotalInDB.TotalInDS();
				TotalInTheme.Tables.Remove(TB_Items);
				TotalInTheme.Tables.Remove(TB_FunctionType);
				TotalInTheme.Tables.Remove(TB_SKIN);
				TotalInTheme.Tables.Remove(TB_ItemType);
                TotalInTheme.AcceptChanges();
				TotalInTheme.Tables.Add(dt);
                TotalInTheme.AcceptChanges();
				return TotalInTheme.GetXml();
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return String.Empty;
			}
		}
		
		
		/// <summary>
		/// Same filter as GetThemeItems, but the detached DataTable is returned instead of XML.
		/// </summary>
		public DataTable GetItemsbyItemType(Guid ItemTypeID)
		{
			try
			{
				DataTable dt = TotalIn.Tables[TB_Items].Clone();
				DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemTypeID='"+ItemTypeID.ToString()+"'");
				
				foreach(DataRow _dr in dr)
				{
					DataRow drow = dt.NewRow();
					drow.ItemArray = _dr.ItemArray;
					dt.Rows.Add(drow);
				}
                dt.AcceptChanges();
				return dt;
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}
		
		/// <summary>
		/// Live Skin table, shared with TotalIn.
		/// </summary>
		public DataTable GetSkins()
		{
			try
			{
				return TotalIn.Tables[TB_SKIN];
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}
		
		/// <summary>
		/// Detached copy of the skin rows matching SkinID; empty but fully shaped when none match.
		/// </summary>
		public DataTable GetSkins(Guid SkinID)
		{
			try
			{
				DataTable dt = TotalIn.Tables[TB_SKIN].Clone();

				DataRow[] dr = TotalIn.Tables[TB_SKIN].Select("SkinID='"+SkinID.ToString()+"'");
				
				foreach(DataRow _dr in dr)
				{
					DataRow drow = dt.NewRow();
					drow.ItemArray = _dr.ItemArray;
					dt.Rows.Add(drow);
				}
                dt.AcceptChanges();
				return dt;
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return null;
			}
			
		}

        /// <summary>
        /// False means either that the snapshot could not be built (it came back null) or that
        /// writing the file threw.
        /// </summary>
        public bool ThemesExport(string FileName)
        {
            try
            {
                DataSet TotalInPDA = GetCurrentPDAConfigXML();
                if (TotalInPDA != null)
                {
                    TotalInPDA.WriteXml(FileName);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ec)
            {
                ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// String form of the same snapshot; empty string stands for any failure.
        /// </summary>
        public string ThemesExport()
        {
            try
            {
                DataSet TotalInPDA = GetCurrentPDAConfigXML();
                if (TotalInPDA != null)
                {
                    return TotalInPDA.GetXml();
                }
                else
                    return string.Empty;
            }
            catch (Exception ec)
            {
                ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Builds the full export snapshot. Example: item types A (Active 1), B (0) and C (1) leave
        /// B deleted, the Items rows of A and C collected, and A and C written with Active 0.
        /// Returns null if any step throws, which includes an ItemTypeID value that is not a GUID
        /// string.
        /// </summary>
        public DataSet GetCurrentPDAConfigXML()
        {
            try
            {
                DataSet TotalInCurrent = TotalIn.Copy();
                DataRow[] dr = TotalInCurrent.Tables[TB_SKIN].Select("Active=1");
                DataTable dtTemp = TotalInCurrent.Tables[TB_SKIN].Clone();

                if (dr.Length > 0)
                {
                    DataRow drtemp = dtTemp.NewRow();
                    drtemp.ItemArray = dr[0].ItemArray;
                    drtemp[ROW_ACTIVE] = 0;
                    dtTemp.Rows.Add(drtemp);
                    dtTemp.AcceptChanges();
                }
                TotalInCurrent.Tables.Remove(TB_SKIN);
                TotalInCurrent.AcceptChanges();

                dtTemp.TableName = TB_SKIN;
                TotalInCurrent.Tables.Add(dtTemp);
                TotalInCurrent.Tables[TB_SKIN].AcceptChanges();
                TotalInCurrent.AcceptChanges();

                // New empty Items table that will collect the item rows of each active item type.
                dtTemp = TotalInCurrent.Tables[TB_Items].Clone();
                dr = TotalInCurrent.Tables[TB_ItemType].Select("Active=0");

                foreach (DataRow ldr in dr)
                {
                    ldr.Delete();
                }

                TotalInCurrent.Tables[TB_ItemType].AcceptChanges();

                // Only rows with Active exactly 1 contribute items; any other value left after the
                // delete stays in ItemType but brings no items.
                DataTable dttmptemplates = null;
                dr = TotalInCurrent.Tables[TB_ItemType].Select("Active=1");
                foreach (DataRow ldr in dr)
                {
                    // The id column is cast to string and parsed, so the column must hold GUID
                    // text; otherwise the cast or the parse throws and the whole snapshot fails.
                    dttmptemplates = GetTemplateData(new Guid((string)ldr[ROW_ITEMTYPE]));
                    foreach (DataRow ltdr in dttmptemplates.Rows)
                    {
                        // ImportRow keeps the row state, and GetTemplateData has already accepted
                        // its rows, so the imported rows arrive Unchanged.
                        dtTemp.ImportRow(ltdr);
                    }
                    // Editing the row inside the loop is allowed because Select returned an array
                    // snapshot rather than a live enumeration.
                    ldr[ROW_ACTIVE] = 0;
                }

                TotalInCurrent.Tables[TB_ItemType].AcceptChanges();
                // The old Items table is removed before the rebuilt one is added under the same
                // name.
                TotalInCurrent.Tables.Remove(TB_Items);
                TotalInCurrent.AcceptChanges();
                dtTemp.TableName = TB_Items;
                TotalInCurrent.Tables.Add(dtTemp);
                TotalInCurrent.Tables[TB_Items].AcceptChanges();
                TotalInCurrent.Tables.Remove(TB_FunctionType);
                TotalInCurrent.AcceptChanges();

                return TotalInCurrent;
            }
            catch (Exception ec)
            {
                ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
                return null;
            }
        }


		/// <summary>
		/// Theme snapshot for one item type and one skin. Unlike the start-up path, the chosen skin
		/// keeps its own Active value, and the FunctionType table stays in the output.
		/// </summary>
		public string GetThemeXML(Guid ItemTypeID, Guid SkinID)
		{
			try
			{
				DataSet TotalInTheme = TotalIn.Copy();
				DataRow[] dr =TotalInTheme.Tables[TB_SKIN].Select("SkinID='"+ SkinID.ToString()+"'");
				DataTable dtTemp = TotalInTheme.Tables[TB_SKIN].Clone();

				if(dr.Length > 0)
				{
					DataRow drtemp = dtTemp.NewRow();
					drtemp.ItemArray = dr[0].ItemArray; 
					dtTemp.Rows.Add(drtemp);
					dtTemp.AcceptChanges();
				}
				TotalInTheme.Tables.Remove(TB_SKIN);
                TotalInTheme.AcceptChanges();

                dtTemp.TableName = TB_SKIN;
                TotalInTheme.Tables.Add(dtTemp);
                TotalInTheme.Tables[TB_SKIN].AcceptChanges();
                TotalInTheme.AcceptChanges();
    
                dtTemp = TotalInTheme.Tables[TB_Items].Clone();
                
                DataTable dttmptemplates = null;
                // The same dr array is used later to rebuild ItemType, so no matching item type
                // makes dr[0] throw there and the method returns an empty string.
                dr = TotalInTheme.Tables[TB_ItemType].Select("ItemTypeID ='"+ ItemTypeID.ToString()+"'"); 
                foreach(DataRow ldr in dr)
                {
                    dttmptemplates = GetTemplateData(new Guid((string)ldr[ROW_ITEMTYPE]));
                    foreach(DataRow ltdr in dttmptemplates.Rows)
                    {
                        dtTemp.ImportRow(ltdr);
                    }
                }
                
                // Template items of this type point to another item type through their Function
                // column; that type's items are appended as well. Example: an item with the
                // template function type whose Function holds type T adds every Items row of T.
                DataRow[] drTemplates = TotalInTheme.Tables[TB_Items].Select("FunctionTypeID ='"+ FUNCTIONTYPE_TEMPLATE +"' and ItemTypeID ='"+ ItemTypeID.ToString()+"'"); 
                foreach(DataRow ldr in drTemplates)
                {
                    // Function is cast to string and parsed as a Guid, so template rows must store
                    // GUID text there.
                    dttmptemplates = GetTemplateData(new Guid((string)ldr[ROW_FUNCTION]));
                    foreach(DataRow ltdr in dttmptemplates.Rows)
                    {
                        dtTemp.ImportRow(ltdr);
                    }
                }

                TotalInTheme.Tables.Remove(TB_Items);
                TotalInTheme.AcceptChanges();
                dtTemp.TableName = TB_Items;
                TotalInTheme.Tables.Add(dtTemp);
                TotalInTheme.Tables[TB_Items].AcceptChanges();
                               
				// ItemType is cut down to the single requested row taken from dr[0].
				dtTemp = TotalInTheme.Tables[TB_ItemType].Clone();
				DataRow drtmp = dtTemp.NewRow();
				drtmp.ItemArray = dr[0].ItemArray;
				dtTemp.Rows.Add(drtmp);
				dtTemp.AcceptChanges();      
                TotalInTheme.Tables.Remove(TB_ItemType);
                dtTemp.TableName = TB_ItemType;
                TotalInTheme.Tables.Add(dtTemp);
                TotalInTheme.AcceptChanges();
                
				return TotalInTheme.GetXml();
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return String.Empty;
			}
			
		}

		/// <summary>
		/// Same Items and ItemType trimming as the two-argument overload, but the Skin table is
		/// removed altogether instead of being reduced to one skin.
		/// </summary>
		public string GetThemeXML(Guid ItemTypeID)
		{
			try
			{
				DataSet TotalInTheme = TotalIn.Copy();
                
				DataTable dtTemp = TotalInTheme.Tables[TB_Items].Clone();
                
				DataTable dttmptemplates=null;
				DataRow[] dr= TotalInTheme.Tables[TB_ItemType].Select("ItemTypeID ='"+ ItemTypeID.ToString()+"'"); 
				foreach(DataRow ldr in dr)
				{
					dttmptemplates = GetTemplateData(new Guid((string)ldr[ROW_ITEMTYPE]));
					foreach(DataRow ltdr in dttmptemplates.Rows)
					{
						dtTemp.ImportRow(ltdr);
					}
				}
				
				DataRow[] drTemplates = TotalInTheme.Tables[TB_Items].Select("FunctionTypeID ='"+ FUNCTIONTYPE_TEMPLATE +"' and ItemTypeID ='"+ ItemTypeID.ToString()+"'"); 
				foreach(DataRow ldr in drTemplates)
				{
					dttmptemplates = GetTemplateData(new Guid((string)ldr[ROW_FUNCTION]));
					foreach(DataRow ltdr in dttmptemplates.Rows)
					{
						dtTemp.ImportRow(ltdr);
					}
				}

				TotalInTheme.Tables.Remove(TB_Items);
				TotalInTheme.AcceptChanges();
				dtTemp.TableName = TB_Items;
				TotalInTheme.Tables.Add(dtTemp);
				TotalInTheme.Tables[TB_Items].AcceptChanges();
                               
				dtTemp = TotalInTheme.Tables[TB_ItemType].Clone();
				DataRow drtmp = dtTemp.NewRow();
				drtmp.ItemArray = dr[0].ItemArray;
				dtTemp.Rows.Add(drtmp);
				dtTemp.AcceptChanges();      
				TotalInTheme.Tables.Remove(TB_ItemType);
				dtTemp.TableName = TB_ItemType;
				TotalInTheme.Tables.Add(dtTemp);
				// FunctionType is left in place, so this XML carries Items, the single ItemType
				// row and FunctionType.
				TotalInTheme.Tables.Remove(TB_SKIN);
				TotalInTheme.AcceptChanges();
				return TotalInTheme.GetXml();
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return String.Empty;
			}
			
		}

        /// <summary>
        /// Collects the Items rows of one item type into a detached table named TempTable, which
        /// callers only import from. Because the clone is made before the try, a null TotalIn or a
        /// missing Items table throws to the caller. Once the clone exists, failures return the
        /// empty or partly filled clone instead of null, so callers can loop over Rows without a
        /// null check.
        /// </summary>
        public DataTable GetTemplateData(Guid ItemTypeID)
		{
            DataTable dtTemp = TotalIn.Tables[TB_Items].Clone();
			try
			{
				 // Concatenating the Guid uses its default ToString form, the same text the other
				 // filters build explicitly.
				 DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemTypeID ='"+ ItemTypeID+"'");
				if(dr.Length>0)
				{
					foreach(DataRow _dr in dr)
					{
						DataRow drow = dtTemp.NewRow();
						drow.ItemArray = _dr.ItemArray;
						dtTemp.Rows.Add(drow);
					}
                    dtTemp.AcceptChanges();
				}
                dtTemp.TableName = "TempTable";
				return dtTemp;
			}
			catch(Exception ec)
			{
				ErrorLog.WriteLog(ec.Message,System.Diagnostics.EventLogEntryType.Error);
				return dtTemp;
			}
			
		}
	}
}
