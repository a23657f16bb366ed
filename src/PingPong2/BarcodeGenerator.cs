/*
 * Prints a game ticket and a report summary on the system's default printer through
 * System.Drawing. PrintTicket copies the terminal name from PlayerPrefs and fills the ticketItems
 * grid from Num1–Num12. GenerateAndPrintBarcode then renders barcodeText as a CODE_128 texture,
 * saves it as a PNG in a fixed folder and passes that path to PrintDirectly. Its PrintPage handler
 * draws the header, the nonzero item pairs, the barcode image read back from the file and the
 * barcode text, then zeroes the numbers. PrintReportSummary logs a text preview and then prints
 * the summary fields in a fixed layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using ZXing.Rendering;
using System.Text;

namespace PingPong2
{
    public class BarcodeGenerator : MonoBehaviour
    {

        [Header("Barcode Data")]
        public string barcodeText = "1234567890";

        [Header("Barcode Print Settings")]
        public int targetWidth = 280;
        public int targetHeight = 60;
        public int leftOffset = 50;
        public int topOffset = 30;

        [Header("Text Print Settings")]
        public int textLeftOffset = 50;
        public int textTopOffset = 30;
        public int textFontSize = 14;
        public float textLineSpacing = 20f;


        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "term01";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Empty until Start fills it.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        [Header("Numbers")]
        public int Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9, Num10, Num11, Num12;

        /// <summary>
        /// Six rows of two item/point pairs: columns 0 and 2 hold the item labels "1"–"12", and
        /// columns 1 and 3 hold the matching Num values as strings. Cells stay null until
        /// UpdateTicketItems first runs, and null cells fail the TryParse filter in PrintDirectly.
        /// </summary>
        private string[,] ticketItems = new string[6, 4];

        public void Start()
        {
            // Set once per component start as two-digit day, two-digit month and four-digit year
            // separated by slashes. It is not refreshed before later prints.
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // Returns without printing or changing any state when UIManager has printing switched
            // off.
            if (UIManager.Instance.isPrintON == false) return;

            Debug.Log("Print Ticket Button Clicked...");
            // PlayerPrefs.GetString yields an empty string when the key is absent, so the Terminal
            // line can print blank.
            terminal = PlayerPrefs.GetString("username");
            // The printed Ticket ID and the encoded barcode both come from the same barcodeText.
            ticketId = barcodeText;
            // This must run before printing, because the page handler reads ticketItems rather
            // than Num1–Num12.
            UpdateTicketItems();
            GenerateAndPrintBarcode(barcodeText);
        }

        public void UpdateTicketItems()
        {
            // Row i holds items 2i+1 and 2i+2. For example, row 2 holds item 5 with Num5 and item
            // 6 with Num6.
            ticketItems[0, 0] = "1"; ticketItems[0, 1] = Num1.ToString();
            ticketItems[0, 2] = "2"; ticketItems[0, 3] = Num2.ToString();
            ticketItems[1, 0] = "3"; ticketItems[1, 1] = Num3.ToString();
            ticketItems[1, 2] = "4"; ticketItems[1, 3] = Num4.ToString();
            ticketItems[2, 0] = "5"; ticketItems[2, 1] = Num5.ToString();
            ticketItems[2, 2] = "6"; ticketItems[2, 3] = Num6.ToString();
            ticketItems[3, 0] = "7"; ticketItems[3, 1] = Num7.ToString();
            ticketItems[3, 2] = "8"; ticketItems[3, 3] = Num8.ToString();
            ticketItems[4, 0] = "9"; ticketItems[4, 1] = Num9.ToString();
            ticketItems[4, 2] = "10"; ticketItems[4, 3] = Num10.ToString();
            ticketItems[5, 0] = "11"; ticketItems[5, 1] = Num11.ToString();
            ticketItems[5, 2] = "12"; ticketItems[5, 3] = Num12.ToString();
        }

        public void ResetNumbers()
        {
            // The page handler calls this after drawing, so the next ticket starts from zero.
            // ticketItems keeps its old strings until UpdateTicketItems runs again.
            Num1 = Num2 = Num3 = Num4 = Num5 = Num6 = Num7 = Num8 = Num9 = Num10 = Num11 = Num12 = 0;
            Debug.Log("Numbers reset to zero.");
        }
        #region Barcode generation & Printing
        public void GenerateAndPrintBarcode(string text)
        {
            // Render size requested from ZXing. The printed size comes separately from targetWidth
            // and targetHeight, so the image is scaled when drawn.
            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            // The file name carries the barcode text, so printing the same text again overwrites
            // the earlier PNG.
            string fileName = "Barcode_" + text + ".png";
            string filePath = SaveBarcodeToFiles(barcodeTexture, fileName);
            // The texture can go once its PNG is on disk, because the print handler reads the
            // file, not the texture.
            Destroy(barcodeTexture);
            PrintDirectly(filePath);
        }

        Texture2D GenerateBarcode(string text, int width, int height)
        {
            // PureBarcode asks ZXing for bars only, with no human-readable text; the text is drawn
            // separately beneath the image. Margin adds blank space around the bars.
            var barcodeWriter = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };

            // Write returns four bytes per pixel at the size the options produce, the same size as
            // an RGBA32 texel, so the buffer is loaded raw into a texture of those dimensions.
            PixelData pixelData = barcodeWriter.Write(text);
            Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();
            return texture;
        }

        string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();
            // Fixed Windows path. The folder is created on first use, and WriteAllBytes replaces
            // any existing file with the same name.
            string folderPath = @"C:\TeltaTec_Barcodes";

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            string filePath = Path.Combine(folderPath, fileName);
            File.WriteAllBytes(filePath, pngData);
            Debug.Log("Barcode saved to: " + filePath);
            return filePath;
        }

        void PrintDirectly(string filePath)
        {
            // The page handler is a closure over this component's fields, so it uses the values in
            // effect when Print runs.
            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            pd.PrintPage += (sender, args) =>
            {
                // Vertical cursor. With the defaults (top 30, spacing 20), the eight header lines
                // run from 30 to 170. After the extra 10, the first separator lands at 200, the
                // column header at 220 and the first item row at 240.
                float left = textLeftOffset;
                float top = textTopOffset;
                float lineSpacing = textLineSpacing;

                System.Drawing.Graphics g = args.Graphics;
                // All three fonts are the monospaced Consolas, so the space-padded item columns
                // line up.
                System.Drawing.Font fontRegular = new System.Drawing.Font("Consolas", textFontSize);
                System.Drawing.Font fontBold = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                System.Drawing.Font fontBarcodeText = new System.Drawing.Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);
                Brush brush = Brushes.Black;

                StringBuilder preview = new StringBuilder();

                g.DrawString("Game Name: " + gameName, fontBold, brush, left, top);
                preview.AppendLine("Game Name: " + gameName); top += lineSpacing;
                g.DrawString("Terminal: " + terminal, fontRegular, brush, left, top);
                preview.AppendLine("Terminal: " + terminal); top += lineSpacing;
                g.DrawString("Game ID: " + gameId, fontRegular, brush, left, top);
                preview.AppendLine("Game ID: " + gameId); top += lineSpacing;
                g.DrawString("Date: " + currentDate, fontRegular, brush, left, top);
                preview.AppendLine("Date: " + currentDate); top += lineSpacing;
                g.DrawString("Ticket Time: " + ticketTime, fontRegular, brush, left, top);
                preview.AppendLine("Ticket Time: " + ticketTime); top += lineSpacing;
                g.DrawString("Draw Time: " + drawTime, fontRegular, brush, left, top);
                preview.AppendLine("Draw Time: " + drawTime); top += lineSpacing;
                g.DrawString("Total Point: " + totalPoint, fontRegular, brush, left, top);
                preview.AppendLine("Total Point: " + totalPoint); top += lineSpacing;
                g.DrawString("Ticket ID: " + ticketId, fontRegular, brush, left, top);
                preview.AppendLine("Ticket ID: " + ticketId); top += lineSpacing;

                top += 10;
                g.DrawString("------------------------", fontRegular, brush, left, top);
                preview.AppendLine("------------------------"); top += lineSpacing;
                g.DrawString("Item  Point  Item  Point", fontBold, brush, left, top);
                preview.AppendLine("Item  Point  Item  Point"); top += lineSpacing;

                // Keeps only pairs whose point parses as an integer above zero, in item order. For
                // example, Num1=10, Num4=20 and Num7=5 with the rest zero give (1,10), (4,20),
                // (7,5).
                List<(string Item, string Point)> visibleItems = new List<(string, string)>();

                for (int i = 0; i < ticketItems.GetLength(0); i++)
                {
                    if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                        visibleItems.Add((ticketItems[i, 0], ticketItems[i, 1]));

                    if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                        visibleItems.Add((ticketItems[i, 2], ticketItems[i, 3]));
                }

                // Repacks the kept pairs two per line, so printed rows no longer follow the grid
                // rows. Each field is left-aligned and padded to five characters. With three
                // pairs, items 1 and 4 share a line and item 7 prints alone on the next.
                for (int i = 0; i < visibleItems.Count; i += 2)
                {
                    if (i + 1 < visibleItems.Count)
                    {
                        string line = $"{visibleItems[i].Item,-5}  {visibleItems[i].Point,-5}  {visibleItems[i + 1].Item,-5}  {visibleItems[i + 1].Point,-5}";
                        g.DrawString(line, fontRegular, brush, left, top);
                        preview.AppendLine(line);
                    }
                    else
                    {
                        string line = $"{visibleItems[i].Item,-5}  {visibleItems[i].Point,-5}";
                        g.DrawString(line, fontRegular, brush, left, top);
                        preview.AppendLine(line);
                    }
                    top += lineSpacing;
                }

                top += 10;
                g.DrawString("------------------------", fontRegular, brush, left, top);
                preview.AppendLine("------------------------"); top += lineSpacing;

                // Reads back the PNG written by SaveBarcodeToFiles and stretches it into
                // targetWidth × targetHeight at leftOffset. The using block releases the file once
                // it is drawn.
                using (var barcodeImage = Image.FromFile(filePath))
                {
                    var barcodeRect = new Rectangle(leftOffset, (int)top, targetWidth, targetHeight);
                    g.DrawImage(barcodeImage, barcodeRect);
                }

                // Moves below the barcode, by 60 + 5 with the defaults, where the raw barcode text
                // is printed at its own left offset.
                top += targetHeight + barcodeTextTopSpacing;
                g.DrawString(barcodeText ?? "", fontBarcodeText, brush, barcodeTextLeftOffset, top);
                preview.AppendLine(barcodeText ?? "");



                // ✅ Log preview content
                Debug.LogError("=== 📄 Ticket Preview Start ===\n" + preview.ToString() + "\n=== 📄 Ticket Preview End ===");

                // The numbers are cleared inside the page handler, so they reset only when a page
                // is actually rendered. An exception from Print before that point leaves them
                // intact.
                ResetNumbers();
            };

            try
            {
                pd.Print();
            }
            catch (Exception e)
            {
                // Failures are only logged; the saved PNG stays on disk.
                Debug.LogError("Printing failed: " + e.Message);
            }
        }
        #endregion

        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // The preview is logged before printing, so it appears even if Print then fails.
            ShowReportPreview(summaryData);

            System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
            pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(20, 20, 20, 20);

            pd.PrintPage += (sender, args) =>
            {
                System.Drawing.Graphics g = args.Graphics;
                System.Drawing.Font fontRegular = new System.Drawing.Font("Consolas", 12);
                System.Drawing.Font fontBold = new System.Drawing.Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                Brush brush = Brushes.Black;

                // Fixed layout that ignores the ticket settings. The two titles are indented a
                // further 50 and 80 and are each followed by a 40-unit gap; after that, each field
                // takes one 20-unit line.
                float left = 50;
                float top = 50;
                float lineSpacing = 20;

                g.DrawString("For Amusement Only", fontBold, brush, left + 50, top);
                top += lineSpacing * 2;

                g.DrawString("Royal Arcade", fontBold, brush, left + 80, top);
                top += lineSpacing * 2;

                g.DrawString("Retailer Name : " + summaryData.retailerName, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("From Date : " + summaryData.fromDate, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("To Date : " + summaryData.toDate, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("Sale Point : " + summaryData.salePoint, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("Win Point : " + summaryData.winPoint, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("Claim Point : " + summaryData.claimPoint, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("Commi Point : " + summaryData.commiPoint, fontRegular, brush, left, top);
                top += lineSpacing;

                g.DrawString("NTP Point : " + summaryData.ntpPoint, fontRegular, brush, left, top);
                top += lineSpacing;
            };

            try
            {
                pd.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception e)
            {
                Debug.LogError("Report printing failed: " + e.Message);
            }
        }

        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // Verbatim interpolated string, so the leading indentation and blank lines appear in
            // the logged text as written.
            string preview = $@"
            For Amusement Only

            Royal Arcade

            Retailer Name : {summaryData.retailerName}
            From Date : {summaryData.fromDate}
            To Date : {summaryData.toDate}
            Sale Point : {summaryData.salePoint}
            Win Point : {summaryData.winPoint}
            Claim Point : {summaryData.claimPoint}
            Commi Point : {summaryData.commiPoint}
            NTP Point : {summaryData.ntpPoint}
            ";

            Debug.Log(preview);
        }
    }
}
