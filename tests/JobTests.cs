/*
 * Drives whole jobs through Program.Main with tags 626, 627 and 630 and checks the console
 * messages they print. Each test first rewrites Company.xml and the retailer1 mapping file, then
 * checks the files left afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace EMilan.Tests
{
    public class JobTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Redirects the console first, since errors and results are printed there; the redirect is
        /// never undone.
        /// </summary>
        private static string Run(string tag)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Program.Main(new string[] { tag });
            return output.ToString();
        }

        private static void Write(string products, string partners)
        {
            // Every company file carries vendor 5, Acme Traders, which the partner test expects to
            // match.
            File.WriteAllText(Path.Combine(Dir, "Company.xml"), "<C>" + products + "<tblVendor_Mas><PKVendorID>5</PKVendorID><Vendor>Acme Traders</Vendor></tblVendor_Mas></C>");
            File.WriteAllText(Path.Combine(Dir, "UPCMapping", "retailer1.xml"), "<U>" + partners + "</U>");
        }

        private const string Product = "<tblProd_Mas><PKProdId>1</PKProdId><UPC>111</UPC><ProductCode/><NameToDisplay>Aspirin</NameToDisplay><Pack/><CompanyName/><PTS/><PTR/><MRP/><GenericName/></tblProd_Mas>";

        private static string[] Links()
        {
            // Lists each tblImportIDs row as FKLinkedID=PartyMasterAlias; product 1 with UPC 111
            // reads 1=111.
            return XDocument.Load(Path.Combine(Dir, "Company.xml")).Root.Elements("tblImportIDs").Select(link => link.Element("FKLinkedID").Value + "=" + link.Element("PartyMasterAlias").Value).ToArray();
        }

        [Fact]
        public void UploadWritesTheProductFile()
        {
            Write(Product, "");
            Assert.Contains("Upload Products: Uploaded Products Successfully.", Run("626"));
            Assert.Equal(2, File.ReadAllLines(Path.Combine(Dir, "BrironexTemp", "UploadProductForUPC.csv")).Length);
        }

        [Fact]
        public void DownloadLinksProductsOnceAndFindsNoneTheSecondTime()
        {
            Write(Product, "");
            Run("626");
            // The first 627 run happens while the test holds XMLIfDownload2.xml open; the next run
            // must still find products to download.
            using (File.Create(Path.Combine(Dir, "BrironexTemp", "XMLIfDownload2.xml")))
            {
                Run("627");
            }
            Assert.Contains("Download Products: Downloaded Products Successfully.", Run("627"));
            Assert.Equal(new string[] { "1=111" }, Links());
            // A third run must find nothing left to download.
            Assert.Contains("Download Products: No Products to Download !!!", Run("627"));
        }

        [Fact]
        public void PartnersLinkOnceToVendorsByTrimmedCaseInsensitiveName()
        {
            // Partner p1's padded, mixed-case name must match Acme Traders; p2 matches no vendor.
            Write("", "<Partners><UserID>p1</UserID><UserType>V</UserType><Name>  acme TRADERS </Name></Partners><Partners><UserID>p2</UserID><UserType>V</UserType><Name>Nobody</Name></Partners>");
            Assert.Contains("Download Partners: Downloaded Partners Successfully.", Run("630"));
            // A second run must not add a duplicate link.
            Run("630");
            Assert.Equal(new string[] { "5=p1" }, Links());
        }

        [Fact]
        public void RefusedUserCannotConnect()
        {
            // Without this mapping file the service stub throws on reading, which the program
            // reports as a failure to connect.
            File.Delete(Path.Combine(Dir, "UPCMapping", "retailer1.xml"));
            Assert.Contains("Unable to Connect to EMilan", Run("630"));
        }
    }
}
