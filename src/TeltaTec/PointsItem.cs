/*
 * Displays one pending receivable as a row with a name, a formatted balance and an accept button,
 * and passes a click on that button to the owning PointsRecieve, which sends the request and later
 * removes or re-enables the row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TeltaTec
{
    public class PointsItem : MonoBehaviour
    {
        public TextMeshProUGUI m_NameText;
        public TextMeshProUGUI m_BalanceText;
        public Button m_AcceptButton;

        public string ReceivableId { get; private set; }

        private PointsRecieve owner;

        public void SetData(PointsRecieve owner, string id, string name, string balance)
        {
            this.owner = owner;
            ReceivableId = id;

            if (m_NameText != null)
            {
                m_NameText.text = name;
            }
            if (m_BalanceText != null)
            {
                m_BalanceText.text = balance;
            }

            if (m_AcceptButton != null)
            {
                // Listeners are cleared first so a row that gets SetData again does not call
                // ReceiveSingle more than once per click.
                m_AcceptButton.onClick.RemoveAllListeners();
                m_AcceptButton.onClick.AddListener(OnAcceptClicked);
                m_AcceptButton.interactable = true;
            }
        }

        public void SetInteractable(bool value)
        {
            if (m_AcceptButton != null)
            {
                m_AcceptButton.interactable = value;
            }
        }

        /// <summary>
        /// Does nothing until SetData has supplied an owner.
        /// </summary>
        private void OnAcceptClicked()
        {
            if (owner != null)
            {
                owner.ReceiveSingle(this);
            }
        }
    }
}
