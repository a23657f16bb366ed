/*
 * Builds and prints paper slips from the values held in its Inspector fields: a bet ticket with a
 * Code 128 barcode, a net-to-pay or counter-sale summary, or a separate report summary. For a
 * ticket, a button click or a direct PrintTicket call encodes barcodeText into a texture and
 * writes it as a PNG under a fixed folder. It then sends a one-page System.Drawing print job whose
 * page handler reads that PNG back from disk. Bet amounts flow from the m_BetValue fields into the
 * ticketItems grid through UpdateTicketItems, which must run after those fields change for the
 * printout to show them. Report summaries take their own path and draw the data passed in, with
 * padded labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
using System.Security.AccessControl;
using System.Runtime.InteropServices.ComTypes;
using Font = System.Drawing.Font;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using FontStyle = System.Drawing.FontStyle;

namespace DusKaDum
{
    public class PrintTicket_DusKaDum : MonoBehaviour
    {
        [Header("UI")]
        public Button printButton;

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
        public string terminal = "demo1";
        public string gameId = "8S8FZ5CDJEOH";
        /// <summary>
        /// Overwritten in Start with today's date as day/month/four-digit year, so the Inspector
        /// value only shows before Start runs.
        /// </summary>
        public string currentDate = "";
        public string drawTime = "12:02PM";
        public string ticketTime = "12:01:31PM";
        public string totalPoint = "60";
        /// <summary>
        /// Replaced by barcodeText on every PrintTicket call, so the printed ID always matches the
        /// barcode.
        /// </summary>
        public string ticketId = "0529837594";

        [Header("Report Info")]
        public bool isNetToPay;
        public bool isCounterSale;
        public string reportFromDate = "1/7/2025";
        public string reportToDate = "1/7/2025";
        public string reportPlay = "50";
        public string reportWin = "0";
        public string reportCommission = "";
        public string reportRetailerBonus = "";
        public string reportNetToPay = "50";
        public string outStanding = "50";

        [Header("Report Print Settings")]
        public int reportLeftOffset = 0;

        [Header("Barcode Text Offset")]
        public int barcodeTextLeftOffset = 50;
        public int barcodeTextTopSpacing = 5;

        [Header("Ticket Bet Values")]
        public int m_BetValue1, m_BetValue2, m_BetValue3, m_BetValue4;
        public int m_BetValue5, m_BetValue6, m_BetValue7, m_BetValue8;
        public int m_BetValue9, m_BetValue10, m_BetValue11, m_BetValue12;

        /// <summary>
        /// Six rows of two pairs: columns 0 and 2 hold the item number and columns 1 and 3 its
        /// points as text, so row 0 is items 1 and 2. Cells stay null until UpdateTicketItems first
        /// runs.
        /// </summary>
        public string[,] ticketItems = new string[6, 4];

        /// <summary>
        /// Layout for the report summary; reportLabelWidth is the padded character width of each
        /// label so the colons line up in the monospaced font.
        /// </summary>
        public int reportTopOffset = 50;
        public float reportLineSpacing = 20f;
        public int reportFontSize = 9;
        public int reportLabelWidth = 16; // Adjust this if needed


        /// <summary>
        /// Wires the print button and fills ticketItems once, so the grid holds zeros even if no
        /// draws have been applied yet.
        /// </summary>
        private void Start()
        {
            if (printButton != null)
            {
                printButton.onClick.AddListener(() =>
                {
                    PrintTicket();
                });
            }
            else
            {
                Debug.LogWarning("Print Button not assigned.");
            }

            UpdateTicketItems();
            currentDate = DateTime.Now.ToString("dd/MM/yyyy");
        }

        public void PrintTicket()
        {
            // GetString returns an empty string when the key is absent, so the Terminal line then
            // prints blank.
            terminal = PlayerPrefs.GetString("username");
            // barcodeText must already hold the ticket's code, because it becomes both the printed
            // ID and the encoded barcode.
            ticketId = barcodeText;
            GenerateAndPrintBarcode(barcodeText);
        }


        /// <summary>
        /// Maps each draw's number onto its bet field and rebuilds ticketItems. Numbers outside 1
        /// to 12 are logged and ignored, a repeated number keeps the later draw's total, and a null
        /// list throws on the foreach.
        /// </summary>
        public void SetBetValuesFromDraws(List<ApiHandler.SimpleDraw> draws)
        {
            // First, clear all previous values
            m_BetValue1 = 0; m_BetValue2 = 0; m_BetValue3 = 0; m_BetValue4 = 0;
            m_BetValue5 = 0; m_BetValue6 = 0; m_BetValue7 = 0; m_BetValue8 = 0;
            m_BetValue9 = 0; m_BetValue10 = 0; m_BetValue11 = 0; m_BetValue12 = 0;

            // Because all twelve fields were zeroed first, any number absent from draws ends up as
            // 0 and is left off the printed ticket.
            foreach (var draw in draws)
            {
                int number = draw.drawno; // 1 to 12
                int value = (int)draw.drawtotal;

                switch (number)
                {
                    case 1: m_BetValue1 = value; break;
                    case 2: m_BetValue2 = value; break;
                    case 3: m_BetValue3 = value; break;
                    case 4: m_BetValue4 = value; break;
                    case 5: m_BetValue5 = value; break;
                    case 6: m_BetValue6 = value; break;
                    case 7: m_BetValue7 = value; break;
                    case 8: m_BetValue8 = value; break;
                    case 9: m_BetValue9 = value; break;
                    case 10: m_BetValue10 = value; break;
                    case 11: m_BetValue11 = value; break;
                    case 12: m_BetValue12 = value; break;
                    default:
                        Debug.LogWarning($"Unhandled drawno: {number}");
                        break;
                }
            }

            // Without this call the printed grid would keep the previous strings.
            UpdateTicketItems();
        }

        /// <summary>
        /// Copies the twelve bet fields into ticketItems as strings in reading order, items 1 and 2
        /// in row 0 through 11 and 12 in row 5. ResetBetValues does not call this, so it must
        /// follow any change to the fields.
        /// </summary>
        public void UpdateTicketItems()
        {
            ticketItems[0, 0] = "1"; ticketItems[0, 1] = m_BetValue1.ToString();
            ticketItems[0, 2] = "2"; ticketItems[0, 3] = m_BetValue2.ToString();
            ticketItems[1, 0] = "3"; ticketItems[1, 1] = m_BetValue3.ToString();
            ticketItems[1, 2] = "4"; ticketItems[1, 3] = m_BetValue4.ToString();
            ticketItems[2, 0] = "5"; ticketItems[2, 1] = m_BetValue5.ToString();
            ticketItems[2, 2] = "6"; ticketItems[2, 3] = m_BetValue6.ToString();
            ticketItems[3, 0] = "7"; ticketItems[3, 1] = m_BetValue7.ToString();
            ticketItems[3, 2] = "8"; ticketItems[3, 3] = m_BetValue8.ToString();
            ticketItems[4, 0] = "9"; ticketItems[4, 1] = m_BetValue9.ToString();
            ticketItems[4, 2] = "10"; ticketItems[4, 3] = m_BetValue10.ToString();
            ticketItems[5, 0] = "11"; ticketItems[5, 1] = m_BetValue11.ToString();
            ticketItems[5, 2] = "12"; ticketItems[5, 3] = m_BetValue12.ToString();
        }

        /// <summary>
        /// Renders text as a 512 by 128 barcode, saves it as Barcode_ followed by the text and
        /// .png, then prints. A text holding characters not allowed in file names makes the file
        /// write throw before printing, and repeating a text overwrites the earlier file.
        /// </summary>
        public void GenerateAndPrintBarcode(string text)
        {
            int width = 512;
            int height = 128;

            Texture2D barcodeTexture = GenerateBarcode(text, width, height);
            string filename = $"Barcode_{text}.png";
            string savedPath = SaveBarcodeToFiles(barcodeTexture, filename);
            // The texture is only needed to produce the PNG; the print page loads the image from
            // disk, so destroying it here does not affect printing.
            Destroy(barcodeTexture);
            PrintDirectly(savedPath);
        }

        private Texture2D GenerateBarcode(string text, int width, int height)
        {
            // PureBarcode draws bars only, with no digits, which is why the page handler prints
            // barcodeText itself below the image; Margin is the blank quiet zone around the bars.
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

            var pixelData = barcodeWriter.Write(text);
            // The writer returns RGBA bytes, matching RGBA32, so the raw data loads without
            // conversion; the false argument skips mipmaps.
            var texture = new Texture2D(pixelData.Width, pixelData.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(pixelData.Pixels);
            texture.Apply();

            return texture;
        }

        private string SaveBarcodeToFiles(Texture2D texture, string fileName)
        {
            byte[] bytes = texture.EncodeToPNG();

            // Files go to a fixed folder on drive C, created on first use; WriteAllBytes replaces
            // any existing file of the same name.
            string folder = @"C:\TeltaTec_Barcodes";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            string fullPath = Path.Combine(folder, fileName);
            File.WriteAllBytes(fullPath, bytes);
            Debug.Log("Barcode saved to: " + fullPath);
            return fullPath;
        }
        
        /// <summary>
        /// Prints one page on the default printer. Print runs the PrintPage handler synchronously
        /// and the handler reads the fields at that moment, so all values must be set before this
        /// call. HasMorePages is never set, so anything drawn past the page bottom is lost.
        /// </summary>
        private void PrintDirectly(string filePath)
        {
            PrintDocument printDoc = new PrintDocument();

            // Margins are in hundredths of an inch; with OriginAtMargins left at its default,
            // drawing coordinates do not start at these margins, so the offset fields position the
            // content.
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);

            printDoc.PrintPage += (sender, args) =>
                {
                    Graphics g = args.Graphics;

                    // Consolas is monospaced, which keeps the padded item columns aligned under
                    // the header row.
                    Font lineFont = new Font("Consolas", textFontSize);
                    Font itemLineFont = new Font("Consolas", textFontSize, FontStyle.Bold);
                    Font barcodeFont = new Font("Consolas", textFontSize, FontStyle.Regular);
                    Brush brush = Brushes.Black;

                    float x = textLeftOffset;
                    float y = textTopOffset;
                    float lineSpacing = textLineSpacing;

                    // Preview builder
                    System.Text.StringBuilder preview = new System.Text.StringBuilder();
                    
                    // Net-to-pay summary: title, date range, play, win, commission, retailer bonus
                    // and the net amount in bold. In both summary layouts the rows of equals signs
                    // are drawn but left out of the preview.
                    if (isNetToPay)
                    {
                        g.DrawString("Dus Ka Dum : ", itemLineFont, brush, x, y);
                    preview.AppendLine("Dus Ka Dum : ");
                        y += lineSpacing;
                        g.DrawString($"Net To Pay", lineFont, brush, x, y);
                    preview.AppendLine($"Net To Pay");
                        y += lineSpacing;
                        g.DrawString($"{reportFromDate} TO {reportToDate}", lineFont, brush, x, y);
                    preview.AppendLine($"{reportFromDate} TO {reportToDate}");
                        y += lineSpacing;
                        g.DrawString($"===========================", lineFont, brush, x, y);
                        y += lineSpacing;
                        g.DrawString($"Play : {reportPlay}", lineFont, brush, x, y);
                    preview.AppendLine($"Play : {reportPlay}");
                        y += lineSpacing;
                        g.DrawString($"Win : {reportWin}", lineFont, brush, x, y);
                    preview.AppendLine($"Win : {reportWin}");
                        y += lineSpacing;
                        g.DrawString($"Commission : {reportCommission}", lineFont, brush, x, y);
                    preview.AppendLine($"Commission : {reportCommission}");
                        y += lineSpacing;
                        g.DrawString($"Retailer Bonus : {reportRetailerBonus}", lineFont, brush, x, y);
                    preview.AppendLine($"Retailer Bonus : {reportRetailerBonus}");
                        y += lineSpacing;
                        g.DrawString($"===========================", lineFont, brush, x, y);
                        y += lineSpacing;
                        g.DrawString($"Net To Pay :  {reportNetToPay}", itemLineFont, brush, x, y);
                    preview.AppendLine($"Net To Pay :  {reportNetToPay}");
                        y += lineSpacing;
                        // y is advanced by the barcode height and gap, and barcodeText goes only
                        // into the preview; nothing more is drawn in this layout.
                        y += targetHeight + barcodeTextTopSpacing;
                        preview.AppendLine($"{barcodeText}");
                    }

                    else if (isCounterSale)
                    {
                        // Counter-sale summary, reached only when isNetToPay is false: same title
                        // and date range, play and win, then the outstanding amount in bold.
                        g.DrawString("Dus Ka Dum : ", itemLineFont, brush, x, y);
                    preview.AppendLine("Dus Ka Dum : ");
                        y += lineSpacing;
                        g.DrawString($"Counter Sale", lineFont, brush, x, y);
                    preview.AppendLine($"Counter Sale");
                        y += lineSpacing;
                        g.DrawString($"{reportFromDate} TO {reportToDate}", lineFont, brush, x, y);
                    preview.AppendLine($"{reportFromDate} TO {reportToDate}");
                        y += lineSpacing;
                        g.DrawString($"===========================", lineFont, brush, x, y);
                        y += lineSpacing;
                        g.DrawString($"Play : {reportPlay}", lineFont, brush, x, y);
                    preview.AppendLine($"Play : {reportPlay}");
                        y += lineSpacing;
                        g.DrawString($"Win : {reportWin}", lineFont, brush, x, y);
                    preview.AppendLine($"Win : {reportWin}");
                        y += lineSpacing;
                        g.DrawString($"===========================", lineFont, brush, x, y);
                        y += lineSpacing;
                        g.DrawString($"OutStanding :  {outStanding}", itemLineFont, brush, x, y);
                    preview.AppendLine($"OutStanding :  {outStanding}");
                        y += lineSpacing;
                        y += targetHeight + barcodeTextTopSpacing;
                        preview.AppendLine($"{barcodeText}");
                    }
                    else
                    {
                        // Header
                        g.DrawString($"Game Name: {gameName}", itemLineFont, brush, x, y);
                    preview.AppendLine($"Game Name: {gameName}");
                        y += lineSpacing;
                        g.DrawString($"Terminal: {terminal}", lineFont, brush, x, y);
                    preview.AppendLine($"Terminal: {terminal}");
                        y += lineSpacing;
                        g.DrawString($"Game ID: {gameId}", lineFont, brush, x, y);
                    preview.AppendLine($"Game ID: {gameId}");
                        y += lineSpacing;
                        g.DrawString($"Date: {currentDate}", lineFont, brush, x, y);
                    preview.AppendLine($"Date: {currentDate}");
                        y += lineSpacing;
                        g.DrawString($"Ticket Time: {ticketTime}", lineFont, brush, x, y);
                    preview.AppendLine($"Ticket Time: {ticketTime}");
                        y += lineSpacing;
                        g.DrawString($"Draw Time: {drawTime}", lineFont, brush, x, y);
                    preview.AppendLine($"Draw Time: {drawTime}");
                        y += lineSpacing;
                        g.DrawString($"Total Point: {totalPoint}", lineFont, brush, x, y);
                    preview.AppendLine($"Total Point: {totalPoint}");
                        y += lineSpacing;
                        g.DrawString($"Ticket ID: {ticketId}", lineFont, brush, x, y);
                    preview.AppendLine($"Ticket ID: {ticketId}");
                        y += lineSpacing;
                        // Extra 10 units of space before the divider.
                        y += 10;

                        // Divider
                        g.DrawString("------------------------", lineFont, brush, x, y);
                    preview.AppendLine("------------------------");
                        y += lineSpacing;

                        // Header for items
                        g.DrawString("Item  Point  Item  Point", itemLineFont, brush, x, y);
                    preview.AppendLine("Item  Point  Item  Point");
                        y += lineSpacing;

                        // Items (2 per row)
                        List<(string, string)> final_items = new List<(string, string)>();

                        // Flattens the grid into (item, points) pairs, keeping only cells whose
                        // points parse as an integer above zero; a null cell fails TryParse and is
                        // skipped. With no positive bets, nothing prints between the header and
                        // the divider.
                        for (int i = 0; i < ticketItems.GetLength(0); i++)
                        {
                            if (int.TryParse(ticketItems[i, 1], out int val1) && val1 > 0)
                            {
                                final_items.Add((ticketItems[i, 0], ticketItems[i, 1]));
                            }

                            if (int.TryParse(ticketItems[i, 3], out int val2) && val2 > 0)
                            {
                                final_items.Add((ticketItems[i, 2], ticketItems[i, 3]));
                            }
                        }

                        // Prints the kept pairs two per line, so five pairs give two full lines
                        // and a half line. For items 1=10, 4=20 and 7=5 the lines are "1      10
                        // 4      20" and "7      5": each field is left-aligned in 5 characters
                        // with two spaces between, and longer values push later columns right.
                        for (int i = 0; i < final_items.Count; i += 2)
                        {
                            if (i + 1 < final_items.Count)
                            {
                                string line = $"{final_items[i].Item1,-5}  {final_items[i].Item2,-5}  " +
                                            $"{final_items[i + 1].Item1,-5}  {final_items[i + 1].Item2,-5}";
                                g.DrawString(line, lineFont, brush, x, y);
                    preview.AppendLine(line);
                            }
                            else
                            {
                                string line = $"{final_items[i].Item1,-5}  {final_items[i].Item2,-5}";
                                g.DrawString(line, lineFont, brush, x, y);
                    preview.AppendLine(line);
                            }
                            y += lineSpacing;
                        }

                        y += 10;

                        // Divider
                        g.DrawString("------------------------", lineFont, brush, x, y);
                    preview.AppendLine("------------------------");
                        y += lineSpacing;
                    

                        // Barcode Image (top spacing manually adjustable)
                        using (Image barcode = Image.FromFile(filePath))
                        {
                            // Scales the PNG saved by GenerateAndPrintBarcode into targetWidth by
                            // targetHeight at leftOffset; the using block disposes the image after
                            // drawing, releasing the file. A missing file throws inside Print, and
                            // the catch below logs it.
                            Rectangle destRect = new Rectangle(leftOffset, (int)y, targetWidth, targetHeight);
                            g.DrawImage(barcode, destRect);
                        }

                        // Barcode Text under it
                        y += targetHeight + barcodeTextTopSpacing;

                        // Text top is the image top plus targetHeight plus barcodeTextTopSpacing,
                        // so with y at 300, height 60 and spacing 5 it sits at 365; a null
                        // barcodeText is drawn as empty.
                        g.DrawString(barcodeText ?? "", barcodeFont, brush, barcodeTextLeftOffset, y);
                    preview.AppendLine(barcodeText);
                    }

                    // Runs after any of the three layouts, so the console shows the text of the
                    // page just drawn.
                    Debug.LogError("Printed Ticket Preview:\n" + preview.ToString());
                };


            // Any failure, such as a missing printer or image, is logged with its message only and
            // not rethrown, so callers get no sign that printing failed.
            try
            {
                printDoc.Print();
            }
            catch (Exception ex)
            {
                Debug.LogError("Printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears all bet values.
        /// </summary>
        public void ResetBetValues()
        {
            // ticketItems is left as it was; call UpdateTicketItems afterwards or the next print
            // still shows the old points.
            m_BetValue1 = m_BetValue2 = m_BetValue3 = m_BetValue4 = 0;
            m_BetValue5 = m_BetValue6 = m_BetValue7 = m_BetValue8 = 0;
            m_BetValue9 = m_BetValue10 = m_BetValue11 = m_BetValue12 = 0;
        }

        /// <summary>
        /// Print report summary directly
        /// </summary>
        public void PrintReportSummary(InfoPanel.ReportSummaryData summaryData)
        {
            // The summary comes in as a parameter rather than from the report fields above, which
            // feed only the ticket summary layouts.
            PrintReportDirectly(summaryData);
        }

        /// <summary>
        /// Print report directly using Windows printer system
        /// </summary>
        private void PrintReportDirectly(InfoPanel.ReportSummaryData summaryData)
        {
            // Log the report preview
            ShowReportPreview(summaryData);
            
            // The preview was logged before this job is built, so it appears even when printing
            // fails.
            PrintDocument printDoc = new PrintDocument();
            printDoc.DefaultPageSettings.Margins = new Margins(20, 20, 20, 20);
            
            printDoc.PrintPage += (sender, args) => {
                Graphics g = args.Graphics;
                Font reportFont = new Font("Consolas", reportFontSize, FontStyle.Regular);
                Font boldFont = new Font("Consolas", reportFontSize, FontStyle.Bold);
                Brush brush = Brushes.Black;
                float x = reportLeftOffset;
                float y = reportTopOffset;
                float lineSpacing = reportLineSpacing;
                
                g.DrawString("For Amusement Only", boldFont, brush, x, y);
                // Doubled spacing leaves a blank line under each of the two heading lines.
                y += lineSpacing * 2;
                
                g.DrawString("Dream Casino", boldFont, brush, x, y);
                y += lineSpacing * 2;

                // Labels are padded with spaces to this many characters so the colons align: with
                // 16, "Game Name" (9 characters) gets 7 spaces, while a label longer than the
                // width is left unpadded and pushes its colon right.
                int labelWidth = reportLabelWidth;

                // The game name is fixed text, not taken from summaryData.
                g.DrawString("Game Name".PadRight(labelWidth) + ": Dus Ka Dum", reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Retailer Name".PadRight(labelWidth) + ": " + summaryData.retailerName, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("From Date".PadRight(labelWidth) + ": " + summaryData.fromDate, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("To Date".PadRight(labelWidth) + ": " + summaryData.toDate, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Sale Point".PadRight(labelWidth) + ": " + summaryData.salePoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Win Point".PadRight(labelWidth) + ": " + summaryData.winPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Claim Point".PadRight(labelWidth) + ": " + summaryData.claimPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("Commi Point".PadRight(labelWidth) + ": " + summaryData.commiPoint, reportFont, brush, x, y);
                y += lineSpacing;

                g.DrawString("NTP Point".PadRight(labelWidth) + ": " + summaryData.ntpPoint, reportFont, brush, x, y);
                y += lineSpacing;
            };
            
            // The success message is logged only when Print returns without an exception; errors
            // are logged, not thrown.
            try {
                printDoc.Print();
                Debug.Log("Report summary printed successfully");
            }
            catch (Exception ex) {
                Debug.LogError("Report printing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Log the report summary preview
        /// </summary>
        private void ShowReportPreview(InfoPanel.ReportSummaryData summaryData)
        {
            // The verbatim string keeps its source indentation and line breaks, so each logged
            // line begins with those spaces.
            Debug.Log($@"
            For Amusement Only

            Dream Casino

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
    }
}
