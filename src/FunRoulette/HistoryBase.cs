/*
 * Holds the text element that a history row writes its result into.
 */
using UnityEngine;

using TMPro;

namespace FunRoulette
{
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;

    }
}
