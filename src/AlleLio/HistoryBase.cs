/*
 * Holds the text field where one history row shows its result value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlleLio {
  public class HistoryBase : MonoBehaviour {
    public TextMeshProUGUI m_HistoryResult;
  }
}
