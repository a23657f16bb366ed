// Stand-in for the UI date-picker asset package (namespace UI.Dates): a picker holds the date a
// person picked (today until one is picked) and shows it on its label. The console's
// "type NAME yyyy-MM-dd" picks a date, as a person picking one in its calendar would.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Dates
{
    public class DatePicker : UIBehaviour, ITypeTarget
    {
        DateTime m_SelectedDate = DateTime.Today;
        [SerializeField] TextMeshProUGUI m_Label;

        internal override void OnAddedInternal()
        {
            var label = new GameObject("Text (TMP)");
            label.transform.SetParent(transform, false);
            m_Label = label.AddComponent<TextMeshProUGUI>();
            ShowDate();
        }

        /// <summary>The date picked on this picker.</summary>
        public DateTime SelectedDate
        {
            get => m_SelectedDate;
            set { m_SelectedDate = value.Date; ShowDate(); }
        }

        /// <summary>Closes the picker's calendar; the stand-in opens none, so the picked date stays
        /// as it is.</summary>
        public void Hide() { }

        /// <summary>Picks today again.</summary>
        public void ResetDatesToCurret() => SelectedDate = DateTime.Today;

        void ITypeTarget.TypeText(string text)
        {
            if (DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                SelectedDate = date;
            else
                Debug.LogWarning("DatePicker: not a date (yyyy-MM-dd): " + text);
        }

        void ShowDate()
        {
            if (m_Label != null) m_Label.text = m_SelectedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
