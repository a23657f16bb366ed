/*
 * Builds and prints a ticket. PrintTicket takes the terminal name from the saved "username"
 * preference and turns barcodeText into a CODE_128 texture. That texture is written to a PNG in a
 * fixed folder, then read back while a System.Drawing print page is laid out. The page holds the
 * ticket fields, a two-column table of positive bets from betValues sorted by key, and the barcode
 * image with its text beneath it. SetBetValuesFromDraws must run before printing or the table
 * prints empty. Each print first logs a text preview, and a separate path prints a report summary
 * with fixed fonts and positions.
 */
using UnityEngine;
using ZXing;
using UnityEngine.UI;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Linq;
using System;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;

namespace FunTripleChance
{
    public class BarcodeGenerator_TripleChance : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

        /// <summary>
        /// Without an assigned button, PrintTicket runs only when called directly. currentDate is
        /// set once here, so a session that runs past midnight keeps printing the start date.
        /// </summary>
        private void Start()
        {
            // Optional: Print button
            if (printButton != null)
                printButton.onClick.AddListener(() => PrintTicket());
            else
                Debug.LogWarning("Print Button not assigned.");

            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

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

        /// <summary>
        /// The terminal field is overwritten on every print, and PlayerPrefs returns an empty
        /// string if "username" was never saved. ticketId copies barcodeText so the printed ID
        /// matches the barcode.
        /// </summary>
        public void PrintTicket()
        {
            terminal = PlayerPrefs.GetString("username");
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }


        [Header("Ticket Info")]
        public string gameName = "Lucky Card 12";
        public string terminal = "demo_user";
        public string gameId = "8S8FZ5CDJEOH";
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        public string ticketId = "0529837594";

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        /// <summary>
        /// Each key is a draw number string and each value is its total points.
        /// </summary>
        public Dictionary<string, int> betValues = new Dictionary<string, int>();

        /// <summary>
        /// The header holds two "No. Point" pairs to match BetColumns. The separator is 20
        /// characters, the width of one full row.
        /// </summary>
        private const int BetColumns = 2;
        private const string BetTableSeparator = "--------------------";
        private const string BetTableHeader = "No. Point No. Point ";
        /// <summary>
        /// The dictionary is rebuilt from scratch on each call. Totals of zero or less are skipped,
        /// and if two draws share a drawno the later one overwrites the earlier.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            betValues.Clear();
            foreach (var d in draws)
            {
                string key = d.drawno;
                int val = d.drawtotal;
                if (val > 0)
                {
                    betValues[key] = val;
                }
            }
        }

        /// <summary>
        /// The texture is destroyed once saved because printing reads only the PNG file. The same
        /// text always maps to the same file name, so reprinting overwrites that file.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            string fileName = $"Barcode_{text}.png";
            string fullPath = SaveBarcodeToFiles(barcodeTexture, fileName);
            Destroy(barcodeTexture);

            PrintDirectly(fullPath);
        }

        /// <summary>
        /// PureBarcode keeps ZXing from drawing the content string into the image, because the
        /// print step draws that text itself. The 4-byte pixel buffer is loaded raw into an RGBA32
        /// texture of the same size.
        /// </summary>
        Texture2D GenerateBarcode(string text, int width, int height)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new ZXing.Common.EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = 10,
                    PureBarcode = true
                }
            };

            var pixelData = writer.Write(text);

            Texture2D texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();

            return texture;
        }

        /// <summary>
        /// The folder is created on first use. WriteAllBytes replaces any existing file, and the
        /// returned full path is what PrintDirectly later opens.
        /// </summary>
        string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] pngData = texture.EncodeToPNG();

            string folder = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            string finalPath = Path.Combine(folder, fileName);
            File.WriteAllBytes(finalPath, pngData);

            return finalPath;
        }

        #region Print Methods

        /// <summary>
        /// Filters again for positive values because betValues is public and may be filled without
        /// SetBetValuesFromDraws. The sort is ordinal, so "10" comes before "9", and only keys of
        /// equal width end up in numeric order.
        /// </summary>
        private List<KeyValuePair<string, int>> GetSortedValidBets()
        {
            // Filter non-zero entries
            var validBets = new List<KeyValuePair<string, int>>();
            foreach (var kvp in betValues)
            {
                if (kvp.Value > 0)
                    validBets.Add(kvp);
            }

            // Sort by number (key)
            validBets.Sort((a, b) => string.Compare(a.Key, b.Key, StringComparison.Ordinal));

            return validBets;
        }

        /// <summary>
        /// Each bet becomes the key padded to 4 characters plus the value padded to 6, and a row
        /// joins up to two of these. For example, (05,10),(12,20),(33,5) gives "05  10    12  20
        /// " and then "33  5     ". Longer keys or values are not cut, so they shift the columns.
        /// </summary>
        private List<string> BuildBetRows(List<KeyValuePair<string, int>> validBets)
        {
            var rows = new List<string>();

            for (int i = 0; i < validBets.Count; i += BetColumns)
            {
                var sb = new System.Text.StringBuilder();

                for (int j = 0; j < BetColumns && (i + j) < validBets.Count; j++)
                {
                    sb.Append(string.Format("{0,-4}{1,-6}", validBets[i + j].Key, validBets[i + j].Value));
                }

                rows.Add(sb.ToString());
            }

            return rows;
        }

        /// <summary>
        /// Goes only to the Unity log. It has no Date line, and it lists Draw Time before Ticket
        /// Time, unlike the printed page.
        /// </summary>
        private void ShowTicketPreview()
        {
            var preview = new System.Text.StringBuilder();
            preview.AppendLine("========== TICKET PREVIEW ==========");
            preview.AppendLine($"Game Name   : {gameName}");
            preview.AppendLine($"Terminal    : {terminal}");
            preview.AppendLine($"Game ID     : {gameId}");
            preview.AppendLine($"Draw Time   : {drawTime}");
            preview.AppendLine($"Ticket Time : {ticketTime}");
            preview.AppendLine($"Total Point : {totalPoint}");
            preview.AppendLine($"Ticket ID   : {ticketId}");
            preview.AppendLine(BetTableSeparator);
            preview.AppendLine(BetTableHeader);
            preview.AppendLine(BetTableSeparator);

            var validBets = GetSortedValidBets();
            var rows = BuildBetRows(validBets);

            foreach (var row in rows)
            {
                preview.AppendLine(row);
            }

            preview.AppendLine(BetTableSeparator);
            preview.AppendLine($"Barcode: {barcodeText}");
            preview.AppendLine("====================================");

            Debug.Log(preview.ToString());
        }

        /// <summary>
        /// pd.Print() sends the job to the default printer and runs the PrintPage handler.
        /// HasMorePages is never set, so everything is drawn on one page and content past its
        /// bottom edge is lost. Positions come straight from the offset fields, not from the margin
        /// bounds.
        /// </summary>
        void PrintDirectly(string filePath)
        {
            ShowTicketPreview();

            PrintDocument pd = new PrintDocument();
            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            pd.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                Font fontRegular = new Font("Consolas", textFontSize);
                Font fontBold = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Bold);
                // fontNormal has the same face, size and style as fontRegular.
                Font fontNormal = new Font("Consolas", textFontSize, System.Drawing.FontStyle.Regular);

                Brush brush = Brushes.Black;

                float xPos = textLeftOffset;
                float yPos = textTopOffset;
                float lineH = textLineSpacing;

                // With the defaults (start 30, step 20), the eight info lines leave yPos at 190,
                // and the extra 10 below puts the table at 200.
                g.DrawString($"Game Name: {gameName}", fontBold, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Terminal: {terminal}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Game ID: {gameId}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Date: {currentDate}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Ticket Time: {ticketTime}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Draw Time: {drawTime}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Total Point: {totalPoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Ticket ID: {ticketId}", fontRegular, brush, xPos, yPos); yPos += lineH;
                yPos += 10;

                g.DrawString(BetTableSeparator, fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString(BetTableHeader, fontBold, brush, xPos, yPos); yPos += lineH;
                g.DrawString(BetTableSeparator, fontRegular, brush, xPos, yPos); yPos += lineH;

                var validBets = GetSortedValidBets();
                var rows = BuildBetRows(validBets);

                foreach (var row in rows)
                {
                    g.DrawString(row, fontRegular, brush, xPos, yPos);
                    yPos += lineH;
                }

                yPos += 10;
                g.DrawString(BetTableSeparator, fontRegular, brush, xPos, yPos); yPos += lineH;

                // The using block releases the PNG file once it is drawn. If the file is missing,
                // FromFile throws inside Print, and that exception is caught and logged below.
                using (var barcodeImg = System.Drawing.Image.FromFile(filePath))
                {
                    // The image is stretched to targetWidth x targetHeight (280x60 by default) at
                    // the current yPos, whatever the source aspect ratio.
                    Rectangle dest = new Rectangle(leftOffset, (int)yPos, targetWidth, targetHeight);
                    g.DrawImage(barcodeImg, dest);
                }

                // Moves below the barcode by its drawn height plus the spacing, so the text does
                // not overlap the image.
                yPos += targetHeight + barcodeTextTopSpacing;
                g.DrawString(barcodeText ?? "", fontNormal, brush, barcodeTextLeftOffset, yPos);
            };

            // A failed print is only logged, and the PNG stays on disk.
            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError($"Printing failed: {ex.Message}");
            }
        }

        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            PrintReportDirectly(summaryData);
        }

        private readonly int[] rightTableNumbers = new[] {
            100, 110, 166, 112, 113, 114, 115, 116, 117, 118, 119, 200, 229, 220, 122, 277, 133, 224, 144, 226,
            155, 228, 300, 266, 177, 330, 188, 233, 199, 244, 227, 255, 337, 338, 339, 448, 223, 288, 225, 299,
            335, 336, 355, 400, 366, 466, 377, 440, 388, 334, 344, 499, 445, 446, 447, 556, 449, 477, 559, 488,
            399, 660, 599, 455, 500, 600, 557, 558, 577, 550, 588, 688, 779, 699, 799, 880, 566, 800, 667, 668,
            669, 778, 788, 770, 889, 899, 700, 990, 900, 677, 777, 444, 111, 888, 555, 222, 999, 666, 333, 0
        };
        private readonly int[] leftTableNumbers = new[]
        {
            128, 129, 120, 130, 140, 123, 124, 125, 126, 127,
            137, 138, 139, 149, 159, 150, 160, 134, 135, 136,
            146, 147, 148, 158, 168, 169, 179, 170, 180, 145,
            236, 156, 157, 167, 230, 178, 250, 189, 234, 190,
            245, 237, 238, 239, 249, 240, 269, 260, 270, 235,
            290, 246, 247, 248, 258, 259, 278, 279, 289, 280,
            380, 345, 256, 257, 267, 268, 340, 350, 360, 370,
            470, 390, 346, 347, 348, 349, 359, 369, 379, 389,
            489, 480, 490, 356, 357, 358, 368, 378, 450, 460,
            560, 570, 580, 590, 456, 367, 458, 459, 469, 479,
            579, 589, 670, 680, 690, 457, 467, 468, 478, 569,
            678, 679, 689, 789, 780, 790, 890, 567, 568, 578
        };

        /// <summary>
        /// Font size, start position (50,50) and line step are fixed here and ignore the ticket
        /// print settings. The two title lines are indented by 50 and 80 and followed by double
        /// spacing. Summary fields are printed exactly as their values format.
        /// </summary>
        void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            ShowReportPreview(summaryData);

            PrintDocument pd = new PrintDocument();
            pd.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            pd.PrintPage += (sender, args) =>
            {
                Graphics g = args.Graphics;

                Font fontRegular = new Font("Consolas", 12);
                Font fontBold = new Font("Consolas", 12, System.Drawing.FontStyle.Bold);
                Brush brush = Brushes.Black;

                float xPos = 50;
                float yPos = 50;
                float lineH = 20;

                g.DrawString($"For Amusement Only", fontBold, brush, xPos + 50f, yPos); yPos += lineH * 2;
                g.DrawString($"Triple Chance", fontBold, brush, xPos + 80f, yPos); yPos += lineH * 2;
                g.DrawString($"Retailer Name : {summaryData.retailerName}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"From Date : {summaryData.fromDate}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"To Date : {summaryData.toDate}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Sale Point : {summaryData.salePoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Win Point : {summaryData.winPoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Claim Point : {summaryData.claimPoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"Commi Point : {summaryData.commiPoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
                g.DrawString($"NTP Point : {summaryData.ntpPoint}", fontRegular, brush, xPos, yPos); yPos += lineH;
            };

            try
            {
                pd.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex)
            {
                Debug.LogError($"Report printing failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The verbatim string keeps the source indentation and blank lines in the logged text.
        /// </summary>
        void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            Debug.Log($@"
            For Amusement Only

            Triple Chance

            Retailer Name : {summaryData.retailerName}
            From Date : {summaryData.fromDate}
            To Date : {summaryData.toDate}
            Sale Point : {summaryData.salePoint}
            Win Point : {summaryData.winPoint}
            Claim Point : {summaryData.claimPoint}
            Commi Point : {summaryData.commiPoint}
            NTP Point : {summaryData.ntpPoint}
            ");
        }
        #endregion
    }
}
