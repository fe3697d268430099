/*
 * Keeps a typed DataSet of items, item types, function types and skins, and writes it back to an
 * XML file as the program edits it. The constructor loads the file, or seeds the function type
 * table and writes a new file when none exists. Each insert, update or delete changes one table,
 * accepts the changes and saves the whole DataSet to the file again. Items whose function type is
 * the template type keep the Active flag of the item type their function string names in step.
 * Failures are logged and reported as false or Guid.Empty instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using System.IO;
using System.Drawing;

namespace Com.Beltetro.RD.TotalInputElite
{
    /// <summary>
    /// Adds write access to the read class: every public method works on the TotalIn DataSet that
    /// the constructor fills.
    /// </summary>
    public class TotalInDBClass : TotalInDBReadClass
    {
        public TotalInDBClass()
            : base()
        {
            try
            {
                // The DataSet is created before the file check, so an absent file gives empty
                // typed tables to seed rather than a null.
                TotalIn = new TotalInDB.TotalInDS();
                // ReadDBPath reads the registry on each access, so the path is looked up again
                // here and again in ReadXml.
                if (File.Exists(ReadDBPath))
                {
                    TotalIn.ReadXml(ReadDBPath);
                }
                else
                {
                    // With no file yet, the three function types (execute, virtual key, template)
                    // are added with fixed ids from constants, then accepted and saved so the new
                    // file holds them.
                    DataRow dr = TotalIn.Tables[TB_FunctionType].NewRow();
                    dr[ROW_FUNCTIONTYPENAME] = ROWDATA_EXECUTE;
                    dr[ROW_FUNCTIONTYPE] = new Guid(FUNCTIONTYPE_EXECUTE);
                    TotalIn.Tables[TB_FunctionType].Rows.Add(dr);
                    dr = TotalIn.Tables[TB_FunctionType].NewRow();
                    dr[ROW_FUNCTIONTYPENAME] = ROWDATA_VIRTUALKEY;
                    dr[ROW_FUNCTIONTYPE] = new Guid(FUNCTIONTYPE_VIRTUALKEY);
                    TotalIn.Tables[TB_FunctionType].Rows.Add(dr);
                    dr = TotalIn.Tables[TB_FunctionType].NewRow();
                    dr[ROW_FUNCTIONTYPENAME] = ROWDATA_TEMPLATE;
                    dr[ROW_FUNCTIONTYPE] = new Guid(FUNCTIONTYPE_TEMPLATE);
                    TotalIn.Tables[TB_FunctionType].Rows.Add(dr);
                    TotalIn.AcceptChanges();
                    SaveDB();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the data is dropped, as if never loaded, so a file that
                // is read only in part is never saved over with what was read.
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                TotalIn = null;
            }
        }

        /// <summary>
        /// Merges the item types, items and skins of another XML file into TotalIn and returns true
        /// when nothing throws. A missing file leaves the new DataSet empty, so nothing is merged
        /// and the result is still true. Function types are not imported. This method does not call
        /// SaveDB, so the merged rows reach the file only with the next write that saves.
        /// </summary>
        public bool ImportThemesAndSkin(string FileName)
        {
            try
            {
                DataSet ds = new TotalInDB.TotalInDS();
                if (File.Exists(FileName))
                {
                    ds.ReadXml(FileName);
                }
                // ImportRow copies each row with its values into the target table, and
                // AcceptChanges then marks the imported rows as unchanged.
                foreach (DataRow row in ds.Tables[TB_ItemType].Rows)
                     TotalIn.Tables[TB_ItemType].ImportRow(row);
                TotalIn.Tables[TB_ItemType].AcceptChanges();
                foreach (DataRow row in ds.Tables[TB_Items].Rows)
                    TotalIn.Tables[TB_Items].ImportRow(row);
                TotalIn.Tables[TB_Items].AcceptChanges();

                foreach (DataRow row in ds.Tables[TB_SKIN].Rows)
                    TotalIn.Tables[TB_SKIN].ImportRow(row);
                TotalIn.Tables[TB_SKIN].AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Resolves the XML file path from the DBPATH_KEY value under the RegKey subkey of
        /// HKEY_LOCAL_MACHINE. The relative default "TotalInputDB.xml" is used when the key or
        /// value is absent, and it resolves against the current working directory.
        /// </summary>
        private string ReadDBPath
        {
            get
            {
                string db_path = "";
                RegistryKey regKey = null;
                try
                {
                    regKey = Registry.LocalMachine.OpenSubKey(RegKey);
                    string stdPath = "TotalInputDB.xml";
                    // The default is set before the value is read, so a value that is not a string
                    // (the cast throws) still yields the default. If OpenSubKey itself throws, the
                    // empty string set above is returned.
                    db_path = stdPath;
                    if (regKey != null)
                    {
                        db_path = (string)regKey.GetValue(DBPATH_KEY, stdPath);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                }
                return db_path;
            }
        }

        #region Write Methods
        /// <summary>
        /// Adds an item with no position or size, saves it and returns its new id. Guid.Empty is
        /// returned on any failure.
        /// </summary>
        public Guid InsertItem(string Name, Bitmap Picture, Guid ItemType, Guid FunctionType, string FunctionString, bool Visible, int Order)
        {
            try
            {
                Guid ID = Guid.NewGuid();
                DataRow row = TotalIn.Tables[TB_Items].NewRow();
                row[ROW_ITEMNAME] = Name;
                if (Picture == null)
                    row[ROW_PICTURE] = System.DBNull.Value;
                else
                    row[ROW_PICTURE] = ImageToByte(Picture); row[ROW_ITEMTYPE] = ItemType;
                row[ROW_FUNCTIONTYPE] = FunctionType;
                row[ROW_FUNCTION] = FunctionString;
                row[ROW_VISIBLE] = Visible;
                row[ROW_ORDER] = Order;
                row[ROW_STARTX] = System.DBNull.Value;
                row[ROW_STARTY] = System.DBNull.Value;
                row[ROW_WIDTH] = System.DBNull.Value;
                row[ROW_HIGTHT] = System.DBNull.Value;
                row[ROW_ITEMID] = ID;
                TotalIn.Tables[TB_Items].Rows.Add(row);
                TotalIn.Tables[TB_Items].AcceptChanges();
                SaveDB();
                // A template item stores the id of an item type in its function string, and that
                // type is switched active. This runs after SaveDB, so a function string that is
                // not a Guid throws here: the item stays saved, but the caller gets Guid.Empty.
                if (FunctionType == new Guid(FUNCTIONTYPE_TEMPLATE))
                    ItemTypeActiveStateUpdate(new Guid(FunctionString), true);
                return ID;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Same as the overload above, but stores the given position and size instead of nulls.
        /// </summary>
        public Guid InsertItem(string Name, Bitmap Picture, Guid ItemType, Guid FunctionType, string FunctionString, bool Visible, int Order, int StartX, int StartY, int Width, int Height)
        {
            try
            {
                Guid ID = Guid.NewGuid();
                DataRow row = TotalIn.Tables[TB_Items].NewRow();
                row[ROW_ITEMNAME] = Name;
                if (Picture == null)
                    row[ROW_PICTURE] = System.DBNull.Value;
                else
                    row[ROW_PICTURE] = ImageToByte(Picture);
                row[ROW_ITEMTYPE] = ItemType;
                row[ROW_FUNCTIONTYPE] = FunctionType;
                row[ROW_FUNCTION] = FunctionString;
                row[ROW_VISIBLE] = Visible;
                row[ROW_ORDER] = Order;
                row[ROW_STARTX] = StartX;
                row[ROW_STARTY] = StartY;
                row[ROW_WIDTH] = Width;
                row[ROW_HIGTHT] = Height;
                row[ROW_ITEMID] = ID;
                TotalIn.Tables[TB_Items].Rows.Add(row);
                TotalIn.Tables[TB_Items].AcceptChanges();
                SaveDB();
                if (FunctionType == new Guid(FUNCTIONTYPE_TEMPLATE))
                    ItemTypeActiveStateUpdate(new Guid(FunctionString), true);
                return ID;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Removes an item by id and returns true. An id with no match also returns true, and
        /// nothing is saved. Before a template item is removed, the item type its function string
        /// names may be switched inactive.
        /// </summary>
        public bool DeleteItem(Guid ItemID)
        {
            try
            {
                // The id is put into a DataTable filter expression as a quoted string; only the
                // first match is used.
                DataRow[] row = TotalIn.Tables[TB_Items].Select("ItemID='" + ItemID.ToString() + "'");
                if (row.Length > 0)
                {
                    // The stored function type is read back as a string and parsed, so the
                    // comparison is by Guid value, not by text.
                    if (new Guid((string)row[0][ROW_FUNCTIONTYPE]) == new Guid(FUNCTIONTYPE_TEMPLATE))
                    {
                        // This selects every template item in the table, the one being deleted
                        // included. A count of one therefore means no other template item exists.
                        DataRow[] templateRows = TotalIn.Tables[TB_Items].Select("FunctionTypeID ='" +
                            (string)row[0][ROW_FUNCTIONTYPE] + "'");
                        if (templateRows.Length == 1)
                            ItemTypeActiveStateUpdate(new Guid((string)row[0][ROW_FUNCTION]), false);
                        else
                        {
                            bool anotherItemTypeIsActive = false;
                            //check if another itemtype is active and if true: do not disable the template
                            foreach (DataRow drTemplate in templateRows)
                            {
                                // Each template item's own item type is looked up, and the code
                                // assumes that type row exists. Example: deleting item A (type T1,
                                // target X) while item B (type T2, active, target X) exists leaves
                                // X active. If T2 is inactive, X is switched inactive.
                                DataRow[] drItemTypes = TotalIn.Tables[TB_ItemType].Select("ItemTypeID = '" + (string)drTemplate[ROW_ITEMTYPE] + "'");
                                if ((bool)drItemTypes[0][ROW_ACTIVE] && (new Guid((string)drItemTypes[0][ROW_ITEMTYPE]) !=
                                    new Guid((string)row[0][ROW_ITEMTYPE])) && (string)drTemplate[ROW_FUNCTION] == (string)row[0][ROW_FUNCTION])
                                    anotherItemTypeIsActive = true;
                            }
                            // The referenced type stays active while any other active item type
                            // still holds a template item that refers to it.
                            if (!anotherItemTypeIsActive)
                                ItemTypeActiveStateUpdate(new Guid((string)row[0][ROW_FUNCTION]), false);
                        }                            
                    }
                    // Rows.Remove detaches the row at once, so AcceptChanges only confirms the
                    // table state before the save.
                    TotalIn.Tables[TB_Items].Rows.Remove(row[0]);
                    TotalIn.Tables[TB_Items].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Creates an item type with a new id, inactive until a template item refers to it or
        /// UpdateItemType sets it.
        /// </summary>
        public Guid InserItemType(string Name)
        {
            try
            {
                Guid ID = Guid.NewGuid();
                DataRow row = TotalIn.Tables[TB_ItemType].NewRow();
                row[ROW_ITEMTYPENAME] = Name;
                row[ROW_ITEMTYPE] = ID;
                row[ROW_ACTIVE] = false;
                TotalIn.Tables[TB_ItemType].Rows.Add(row);
                TotalIn.Tables[TB_ItemType].AcceptChanges();
                SaveDB();
                return ID;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Deletes an item type after deleting each of its items through DeleteItem. Each item
        /// deletion saves on its own and may deactivate template targets.
        /// </summary>
        public bool DeleteItemType(Guid ItemTypeID)
        {
            try
            {
                DataRow[] row = TotalIn.Tables[TB_ItemType].Select("ItemTypeID='" + ItemTypeID.ToString() + "'");
                if (row.Length > 0)
                {
                    // The matching items are gathered before any are deleted, so removing rows
                    // does not disturb this loop.
                    DataRow[] rowitems = TotalIn.Tables[TB_Items].Select("ItemTypeID='" + ItemTypeID.ToString() + "'");
                    foreach (DataRow rowitem in rowitems)
                        if (!DeleteItem(new Guid((string)rowitem[ROW_ITEMID])))
                            return false;
                    TotalIn.Tables[TB_ItemType].Rows.Remove(row[0]);
                    TotalIn.Tables[TB_ItemType].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Renames an item type and sets its Active flag directly. An unknown id returns true
        /// without saving.
        /// </summary>
        public bool UpdateItemType(Guid ItemTypeID, string Name, bool Active)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_ItemType].Select("ItemTypeID='" + ItemTypeID.ToString() + "'");
                if (dr.Length > 0)
                {
                    dr[0][ROW_ITEMTYPENAME] = Name;
                    dr[0][ROW_ACTIVE] = Active;
                    TotalIn.Tables[TB_ItemType].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Renames an item type and leaves its Active flag as it is.
        /// </summary>
        public bool UpdateItemType(Guid ItemTypeID, string Name)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_ItemType].Select("ItemTypeID='" + ItemTypeID.ToString() + "'");
                if (dr.Length > 0)
                {
                    dr[0][ROW_ITEMTYPENAME] = Name;
                    TotalIn.Tables[TB_ItemType].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Sets Active on every item type row whose parsed id equals the given one. Rows are
        /// compared as Guids rather than selected by a filter string. It saves and returns true
        /// even when no row matches.
        /// </summary>
        public bool ItemTypeActiveStateUpdate(Guid ItemTypeID, bool ActiveState)
        {
            try
            {
                for (int i = 0; i < TotalIn.Tables[TB_ItemType].Rows.Count; i++)
                    if (new Guid((string)TotalIn.Tables[TB_ItemType].Rows[i][ROW_ITEMTYPE]) == ItemTypeID)
                        TotalIn.Tables[TB_ItemType].Rows[i][ROW_ACTIVE] = ActiveState;
                TotalIn.Tables[TB_ItemType].AcceptChanges();
                SaveDB();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Creates a skin with a new id, inactive. A null picture is stored as DBNull.
        /// </summary>
        public Guid InserSkin(string Name, Bitmap Picture)
        {
            try
            {
                Guid ID = Guid.NewGuid();
                DataRow row = TotalIn.Tables[TB_SKIN].NewRow();
                row[ROW_SKINNAME] = Name;
                row[ROW_ACTIVE] = false;
                row[ROW_SKINID] = ID;
                if (Picture == null)
                    row[ROW_PICTURE] = System.DBNull.Value;
                else
                    row[ROW_PICTURE] = ImageToByte(Picture);
                TotalIn.Tables[TB_SKIN].Rows.Add(row);
                TotalIn.Tables[TB_SKIN].AcceptChanges();
                SaveDB();
                return ID;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return Guid.Empty;
            }
        }
        /// <summary>
        /// Sets Active on the one skin with this id and leaves the flags of other skins unchanged.
        /// The table is accepted and saved even when no skin matches.
        /// </summary>
        public bool SkinActiveStateUpdate(Guid SkinID, bool IsActive)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_SKIN].Select("SkinID='" + SkinID.ToString() + "'");
                if (dr.Length > 0)
                    dr[0][ROW_ACTIVE] = IsActive;
                TotalIn.Tables[TB_SKIN].AcceptChanges();
                SaveDB();
                return true;

            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Removes the first skin with this id and saves. An unknown id returns true without
        /// saving.
        /// </summary>
        public bool DeleteSkin(Guid SkinID)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_SKIN].Select("SkinID='" + SkinID.ToString() + "'");
                if (dr.Length > 0)
                {
                    TotalIn.Tables[TB_SKIN].Rows.Remove(dr[0]);
                    TotalIn.Tables[TB_SKIN].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Replaces every field of an item except its id, and clears its position and size to
        /// DBNull. Unlike InsertItem, it does not change the Active state of any item type when the
        /// function type or function string changes.
        /// </summary>
        public bool UpdateItem(Guid ItemID, string Name, Bitmap Picture, Guid ItemType, Guid FunctionType, string FunctionString, bool Visible, int Order)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemID='" + ItemID.ToString() + "'");
                if (dr.Length > 0)
                {
                    dr[0][ROW_ITEMNAME] = Name;
                    if (Picture == null)
                        dr[0][ROW_PICTURE] = System.DBNull.Value;
                    else
                        dr[0][ROW_PICTURE] = ImageToByte(Picture);
                    dr[0][ROW_ITEMTYPE] = ItemType;
                    dr[0][ROW_FUNCTIONTYPE] = FunctionType;
                    dr[0][ROW_FUNCTION] = FunctionString;
                    dr[0][ROW_VISIBLE] = Visible;
                    dr[0][ROW_ORDER] = Order;
                    dr[0][ROW_STARTX] = System.DBNull.Value;
                    dr[0][ROW_STARTY] = System.DBNull.Value;
                    dr[0][ROW_WIDTH] = System.DBNull.Value;
                    dr[0][ROW_HIGTHT] = System.DBNull.Value;
                    TotalIn.Tables[TB_Items].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }
        /// <summary>
        /// Changes only the position and size of an item and leaves all its other fields as they
        /// are.
        /// </summary>
        public bool UpdateItem(Guid ItemID, int StartX, int StartY, int Width, int Height)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemID='" + ItemID.ToString() + "'");
                if (dr.Length > 0)
                {
                    dr[0][ROW_STARTX] = StartX;
                    dr[0][ROW_STARTY] = StartY;
                    dr[0][ROW_WIDTH] = Width;
                    dr[0][ROW_HIGTHT] = Height;
                    TotalIn.Tables[TB_Items].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

        }
        /// <summary>
        /// Replaces every field of an item, position and size included, keeping its id.
        /// </summary>
        public bool UpdateItem(Guid ItemID, string Name, Bitmap Picture, Guid ItemType, Guid FunctionType, string FunctionString,
            bool Visible, int Order, int StartX, int StartY, int Width, int Height)
        {
            try
            {
                DataRow[] dr = TotalIn.Tables[TB_Items].Select("ItemID='" + ItemID.ToString() + "'");
                if (dr.Length > 0)
                {
                    dr[0][ROW_ITEMNAME] = Name;
                    if (Picture == null)
                        dr[0][ROW_PICTURE] = System.DBNull.Value;
                    else
                        dr[0][ROW_PICTURE] = ImageToByte(Picture);
                    dr[0][ROW_ITEMTYPE] = ItemType;
                    dr[0][ROW_FUNCTIONTYPE] = FunctionType;
                    dr[0][ROW_FUNCTION] = FunctionString;
                    dr[0][ROW_VISIBLE] = Visible;
                    dr[0][ROW_ORDER] = Order;
                    dr[0][ROW_STARTX] = StartX;
                    dr[0][ROW_STARTY] = StartY;
                    dr[0][ROW_WIDTH] = Width;
                    dr[0][ROW_HIGTHT] = Height;
                    TotalIn.Tables[TB_Items].AcceptChanges();
                    SaveDB();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes the whole DataSet to the path resolved from the registry at this moment. WriteXml
        /// with no mode argument writes the data without an inline schema. Every write method calls
        /// this after accepting its changes, so each edit is written to the file at once.
        /// </summary>
        public bool SaveDB()
        {
            try
            {
                TotalIn.WriteXml(ReadDBPath);
                return true;
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }

        }


        /// <summary>
        /// Encodes the bitmap in its own raw format, or as PNG when it was made in memory, which
        /// has no encoder; a failure is logged and yields an empty array instead of null.
        /// </summary>
        private byte[] ImageToByte(Bitmap Picture)
        {
            // Starts as an empty array, so a failed encode returns zero bytes rather than null.
            byte[] DataByte = new byte[0];
            try
            {
                System.IO.MemoryStream istream = new System.IO.MemoryStream();
                Picture.Save(istream, Picture.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp) ? System.Drawing.Imaging.ImageFormat.Png : Picture.RawFormat);
                // ToArray copies the whole encoded stream, independent of the stream's current
                // position.
                DataByte = istream.ToArray();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog(ex.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            return DataByte;
        }
        #endregion
    }

}
