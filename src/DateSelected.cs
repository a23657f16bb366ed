using System;
using UI.Dates;
using UnityEngine;

/// <summary>
/// The dates chosen on the scene's date pickers: the history range, the report range and, where
/// a game shows results for one day, that day. Each game scene holds one; InfoPanel and the
/// result panels read it when their fetch buttons are clicked.
/// </summary>
public class DateSelected : MonoBehaviour
{
    public static DateSelected Instance { get; private set; }

    public DatePicker m_FromHistoryDatePicker;
    public DatePicker m_ToHistoryDatePicker;
    public DatePicker m_FromReportDatePicker;
    public DatePicker m_ToReportDatePicker;
    public DatePicker m_SingleDatePicker;

    private void Awake()
    {
        // The pickers belong to the scene, so the newest scene's copy answers.
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public DateTime GetHistoryFromDate()
    {
        return m_FromHistoryDatePicker.SelectedDate;
    }

    public DateTime GetHistoryToDate()
    {
        return m_ToHistoryDatePicker.SelectedDate;
    }

    public DateTime GetReportFromDate()
    {
        return m_FromReportDatePicker.SelectedDate;
    }

    public DateTime GetReportToDate()
    {
        return m_ToReportDatePicker.SelectedDate;
    }

    public DateTime GetSingleDate()
    {
        return m_SingleDatePicker.SelectedDate;
    }
}
