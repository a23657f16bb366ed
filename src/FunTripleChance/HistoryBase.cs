/*
 * Exposes the text label that each added history result writes into.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace FunTripleChance
{
   
    public class HistoryBase : MonoBehaviour
    {
        public TextMeshProUGUI m_HistoryResult;
    }
}
