/*
 * Runs one of three exchanges with the UPCMapping service, picked by a numeric tag: uploading a
 * product list as a pipe-delimited file, or downloading products or partners and recording links
 * to local master IDs. The constructor runs the chosen operation at once, so creating the object
 * is the action. Every operation uses the shared objUPC instance with credentials from General and
 * writes XML snapshots under BrironexTemp in the executable directory. Each operation reports
 * success or failure through GlobalError.Show instead of throwing. Both downloads rename service
 * columns to the PartyMasterAlias/PartyMasterName/MasterType shape and fill FKLinkedID by a
 * trimmed name lookup. They pass the rows that have a nonzero link not yet recorded, as table
 * "Detail", to uspImportIDsAddUpd.
 */
using System;

using EDE2;
using SystemClass;
using GeneralClass;
using System.Data;
using System.IO;

namespace EMilan
{
    public class EMilan
    {
        /// <summary>
        /// Assigned in the constructor before the chosen operation runs; all three methods reach
        /// the service through it.
        /// </summary>
        UPCMapping objUPC;
        public EMilan(object Tag)
        {
            objUPC = new UPCMapping();

            // Tag must be non-null because ToString is called on it. Any value other than 626, 627
            // or 630 leaves the object built with no operation performed.
            if (BrironexConvert.ToInt16(Tag.ToString()) == 626)
                UploadProductsForUPCMapping();
            else if (BrironexConvert.ToInt16(Tag.ToString()) == 627)
                DownloadProductsWithUPCAndConfirm();
            else if (BrironexConvert.ToInt16(Tag.ToString()) == 630)
                GetMyPartners();
        }
        public void UploadProductsForUPCMapping()
        {
            try
            {
                string fileNm = "UploadProductForUPC.csv";
                // The fixed name means each upload overwrites the previous file. StreamWriter does
                // not create folders, so BrironexTemp must already exist.
                string filePath = General.gblstrExecutableDir + "\\BrironexTemp\\" + fileNm;

                DataTable dataTable = new DataTable("UPCProductDetail");

                GlobalConnection.GetDataTable(dataTable, "uspUploadsForUPCMapping");

                // Passing false overwrites any old file. The file is opened before the row check,
                // so an empty result still produces an empty file, and that file is uploaded
                // anyway.
                StreamWriter sw = new StreamWriter(filePath, false); //create a file
                if (dataTable.Rows.Count > 0)
                {
                    // Each data line is only the row's first column, so that column must carry all
                    // nine pipe-separated fields for the lines to match this header.
                    sw.WriteLine("UPC|ProductCode|ProductName|ProductPack|CompanyName|PTS|PTR|MRP|GenericName");
                    foreach (DataRow row in dataTable.Rows)
                    {
                        sw.WriteLine(row[0]);
                    }
                }
                // Closing flushes the file before its path is handed to the service.
                sw.Close();

                // The XML copy and the success message follow only if this call returns without
                // throwing.
                objUPC.UploadsforUPCMapping(General.AWACSDevID, General.AWACSUserID, General.AWACSPWD, filePath);
                dataTable.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLUpload.xml");
                GlobalError.Show("Uploaded Products Successfully.", "Upload Products");
            }
            catch (Exception ex)
            {
                // Any exception, including file or database errors, is reported with this same
                // connection message.
                GlobalError.Show("Unable to Connect to EMilan. Please Try Again.\r\n" + ex.Message, "Upload Products");
            }
        }
        public void DownloadProductsWithUPCAndConfirm()
        {
            DataSet dataSet = new DataSet("NewDataSet");
            try
            {
                // Later code relies on the UPC, ProductName and BatchID columns of the returned
                // table.
                DataTable dataTableOfImportIDs = objUPC.DownloadProductsWithUPC(General.AWACSUserID, General.AWACSPWD);
                if (dataTableOfImportIDs.Rows.Count > 0)
                {
                    // Written before columns are added or renamed, so the snapshot keeps the
                    // service's original shape.
                    dataTableOfImportIDs.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLIfDownload.xml");
                    dataTableOfImportIDs.Columns.Add(new DataColumn("MasterType"));
                    dataTableOfImportIDs.Columns.Add(new DataColumn("PKPartyID"));
                    dataTableOfImportIDs.Columns.Add(new DataColumn("PartyType"));
                    dataTableOfImportIDs.Columns.Add(new DataColumn("FKLinkedID"));
                    // These are renames, not copies, so from here on only the new column names
                    // resolve.
                    dataTableOfImportIDs.Columns["UPC"].ColumnName = "PartyMasterAlias";
                    dataTableOfImportIDs.Columns["ProductName"].ColumnName = "PartyMasterName";

                    foreach (DataRow dr in dataTableOfImportIDs.Rows)
                    {
                        dr["MasterType"] = "Product";
                        dr["PKPartyID"] = 0;
                        dr["PartyType"] = "M";
                        // Doubling quotes turns O'Neil into O''Neil, which keeps the name inside
                        // the SQL string literal.
                        string productName = Convert.ToString(dr["PartyMasterName"]).Replace("'", "''");
                        // The match ignores case and surrounding spaces and returns PKProdId, or 0
                        // when no name matches. Only the first cell of the result is read, so
                        // duplicate names take whichever ID comes first.
                        dr["FKLinkedID"] = BrironexConvert.ToInt64(GlobalConnection.ExecuteQuery("IF EXISTS(Select ISNULL(PKProdId,0) AS PKProdID From tblProd_Mas where RTrim(LTrim(Upper(NameToDisplay))) = RTrim(LTrim(upper('" + productName + "')))) BEGIN Select ISNULL(PKProdId,0) AS PKProdID From tblProd_Mas where RTrim(LTrim(Upper(NameToDisplay))) = RTrim(LTrim(upper('" + productName + "'))) END ELSE BEGIN SELECT 0 END").Tables[0].Rows[0][0]);
                    }
                    // The BatchID of the first row stands for the whole download. A non-Guid value
                    // makes the cast throw into the catch. An empty Guid skips both import and
                    // confirmation, yet success is still shown.
                    if ((Guid)dataTableOfImportIDs.Rows[0]["BatchID"] != Guid.Empty)
                    {
                        string batchID = BrironexConvert.ToString(dataTableOfImportIDs.Rows[0]["BatchID"]);

                        // Clone copies only the schema, so dt starts empty with the same columns.
                        DataTable dt = dataTableOfImportIDs.Clone();
                        foreach (DataRow row in dataTableOfImportIDs.Rows)
                        {
                            if (BrironexConvert.ToInt64(row["FKLinkedID"]) != 0)
                            {
                                string sExist = GlobalConnection.ExecuteSPReturnString("uspIsMasterIDExist", new string[] { "FKLinkedID", "MasterType" }, new object[]{
                                        row["FKLinkedID"],row["MasterType"]}, null);
                                // A blank result means the link is not recorded yet, so only new
                                // links are imported.
                                if (string.IsNullOrEmpty(sExist) || string.IsNullOrWhiteSpace(sExist))
                                {
                                    dt.ImportRow(row);
                                }
                            }
                        }
                        dt.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLIfDownload2.xml");
                        dataSet.Tables.Add(dt);
                        dt.TableName = "Detail";
                        // This runs even when dt has no rows. It comes before ConfirmDownload, so
                        // a throwing save leaves the batch unconfirmed.
                        GlobalConnection.SetAddDataXML(@"uspImportIDsAddUpd", dataSet, 0, new string[] { "IsLink" }, new object[] { true });
                        objUPC.ConfirmDownload(batchID);
                    }
                    GlobalError.Show("Downloaded Products Successfully.", "Download Products");
                }
                else
                {
                    GlobalError.Show("No Products to Download !!!", "Download Products");
                    dataTableOfImportIDs.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLElseDownload.xml");
                }
            }
            catch (Exception ex)
            {
                GlobalError.Show("Unable to Connect to EMilan. Please Try Again.\r\n" + ex.Message, "Download Products");
            }
        }
        public void GetMyPartners()
        {
            try
            {
                // Later code relies on the UserID, UserType and Name columns of the returned
                // table.
                DataTable dataTableOfImportIDs = objUPC.GetMyPartners(General.AWACSUserID, General.AWACSPWD);
                if (dataTableOfImportIDs.Rows.Count > 0)
                {
                    dataTableOfImportIDs.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLPartnersIfDownload.xml");
                    dataTableOfImportIDs.Columns.Add(new DataColumn("PKPartyID"));
                    dataTableOfImportIDs.Columns.Add(new DataColumn("FKLinkedID"));
                    dataTableOfImportIDs.Columns["UserID"].ColumnName = "PartyMasterAlias";
                    // Each partner's MasterType comes from the service's UserType, unlike
                    // products, where it is fixed to "Product".
                    dataTableOfImportIDs.Columns["UserType"].ColumnName = "MasterType";
                    dataTableOfImportIDs.Columns["Name"].ColumnName = "PartyMasterName";
                    foreach (DataRow dr in dataTableOfImportIDs.Rows)
                    {
                        dr["PKPartyID"] = 0;
                        string partnerName = Convert.ToString(dr["PartyMasterName"]).Replace("'", "''");
                        // Unlike the product lookup, names are trimmed but not upper-cased, so
                        // case matching depends on the database collation.
                        dr["FKLinkedID"] = BrironexConvert.ToInt64(GlobalConnection.ExecuteQuery(" If Exists(Select ISNULL(PKVendorID,0) AS PKVendorID From tblVendor_Mas Where RTrim(LTrim(Vendor)) = RTrim(LTrim('" + partnerName + "'))) Begin Select ISNULL(PKVendorID,0) AS PKVendorID From tblVendor_Mas Where RTrim(LTrim(Vendor)) = RTrim(LTrim('" + partnerName + "') )END ELSE Begin SELECT 0 END").Tables[0].Rows[0][0]);
                    }
                    // Unlike products, partners have no BatchID check and no confirmation call.
                    DataTable dt = dataTableOfImportIDs.Clone();
                    foreach (DataRow row in dataTableOfImportIDs.Rows)
                    {
                        if (BrironexConvert.ToInt64(row["FKLinkedID"]) != 0)
                        {
                            string sExist = GlobalConnection.ExecuteSPReturnString("uspIsMasterIDExist", new string[] { "FKLinkedID", "MasterType" }, new object[]{
                                  row["FKLinkedID"],row["MasterType"]}, null);
                            if (string.IsNullOrEmpty(sExist) || string.IsNullOrWhiteSpace(sExist))
                            {
                                dt.ImportRow(row);
                            }
                        }
                    }
                    DataSet dataSet = new DataSet("NewDataSet");
                    dataSet.Tables.Add(dt);
                    dt.TableName = "Detail";
                    GlobalConnection.SetAddDataXML(@"uspImportIDsAddUpd", dataSet, 0, new string[] { "IsLink" }, new object[] { true });
                    // The snapshot is written after the save, so a failing save leaves no second
                    // snapshot.
                    dt.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLPartnersIfDownload2.xml");
                    GlobalError.Show("Downloaded Partners Successfully.", "Download Partners");
                }
                else
                {
                    GlobalError.Show("No Partners to Download !!!", "Download Partners");
                    dataTableOfImportIDs.WriteXml(General.gblstrExecutableDir + "\\BrironexTemp\\XMLPartnersElseDownload.xml");
                }
            }
            catch (Exception ex)
            {
                GlobalError.Show("Unable to Connect to EMilan. Please Try Again.\r\n" + ex.Message, "Download Partners");
            }
        }
    }
}
