// Stand-in for the UPC mapping service, client and server: a user's data is UPCMapping/<UserID>.xml
// beside the program, tables Products and Partners; a user without that file is refused.
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace EDE2
{
    public class UPCMapping
    {
        private string userFile;
        private DataSet data;

        private DataTable Products(string userID)
        {
            userFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UPCMapping", userID + ".xml");
            data = new DataSet();
            data.ReadXml(userFile);
            if (!data.Tables.Contains("Products"))
            {
                DataTable products = data.Tables.Add("Products");
                products.Columns.Add("UPC");
                products.Columns.Add("ProductCode");
                products.Columns.Add("ProductName");
                products.Columns.Add("BatchID", typeof(Guid));
            }
            return data.Tables["Products"];
        }

        public void UploadsforUPCMapping(string devID, string userID, string pwd, string filePath)
        {
            DataTable products = Products(userID);
            foreach (string line in File.ReadAllLines(filePath).Skip(1))
            {
                string[] fields = line.Split('|');
                string upc = fields[0];
                for (long number = products.Rows.Count; upc == ""; number++)
                {
                    if (products.Select("UPC = '" + number.ToString("D12") + "'").Length == 0)
                    {
                        upc = number.ToString("D12");
                    }
                }
                products.Rows.Add(upc, fields[1], fields[2], Guid.Empty);
            }
            data.WriteXml(userFile, XmlWriteMode.WriteSchema);
        }

        public DataTable DownloadProductsWithUPC(string userID, string pwd)
        {
            DataTable products = Products(userID);
            Guid batchID = Guid.NewGuid();
            foreach (DataRow row in products.Rows)
            {
                row["BatchID"] = batchID;
            }
            data.WriteXml(userFile, XmlWriteMode.WriteSchema);
            return products.Copy();
        }

        public void ConfirmDownload(string batchID)
        {
            foreach (DataRow row in data.Tables["Products"].Select("BatchID = '" + batchID + "'"))
            {
                row.Delete();
            }
            data.WriteXml(userFile, XmlWriteMode.WriteSchema);
        }

        public DataTable GetMyPartners(string userID, string pwd)
        {
            Products(userID);
            return data.Tables["Partners"];
        }
    }
}
