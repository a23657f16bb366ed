/*
 * Prints a fixed ticket text when the button is clicked. It writes the text to print.txt in the
 * persistent data folder and runs Notepad with the /p switch, which prints the file to the default
 * printer and exits. The file is overwritten on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class WindowsPrinter : MonoBehaviour
{
    public Button printButton;

    void Start()
    {
        printButton.onClick.AddListener(OnPrintButtonClicked);
    }

    void OnPrintButtonClicked()
    {
        Debug.Log("PRINT Button Clicked!");
        string ticketText = GetFormattedTicketText();
        PrintText(ticketText);
    }

    void PrintText(string text)
    {
        string filePath = Path.Combine(Application.persistentDataPath, "print.txt");

        try
        {
            File.WriteAllText(filePath, text);

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "notepad.exe",
                Arguments = "/p \"" + filePath + "\"",
                UseShellExecute = true,
                CreateNoWindow = true
            };

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo = psi;
            process.Start();
            // Waits for notepad on a background thread, so the UI stays responsive during the print.
            System.Threading.Tasks.Task.Run(() =>
            {
                process.WaitForExit();

                Debug.Log("Printed Successfully!");
            });
        }
        catch (Exception e)
        {
            // Only failures of the file write or the process start are caught and logged; problems
            // inside Notepad's print are not reported here.
            Debug.LogError("Print Error: " + e.Message);
        }
    }

    string GetFormattedTicketText()
    {
        // Fixed ticket layout; the second and third pieces have no newline between them, so they
        // print on one line.
        return ""
        + "=========================\n"
        + "    For Amusement Only      "
        + "      FendaVan             \n"
        + "=========================\n\n"
        + "Game Name: Lucky Card 12\n"
        + "Terminal: demo01\n"
        + "Game ID: 8S8FZ5CDJEOH\n"
        + "Draw Time: 12:02PM\n"
        + "Ticket Time: 12:01:31PM\n"
        + "Total Point: 60\n"
        + "Ticket ID: 0529837594\n\n"
        + "------------------------\n"
        + "Item  Point  Item  Point\n"
        + " JH     5     JS     5\n"
        + " JD     5     JC     5\n"
        + " QH     5     QS     5\n"
        + " QD     5     QC     5\n"
        + " KH     5     KS     5\n"
        + " KD     5     KC     5\n\n"
        + "BARCODE\n"
        + "------------------------\n";
    }
}
