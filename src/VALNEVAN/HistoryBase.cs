/*
 * Holds the image that a history row shows its result icon in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class HistoryBase : MonoBehaviour
    {
        public Image m_HistoryResult;
    }
}
