/*
 * Holds the time and draw number texts of one result row, filled by GameResult.
 */
using UnityEngine;
using TMPro;
namespace DusKaDum
{
public class GameResultItem : MonoBehaviour
{
    public TextMeshProUGUI TimeText;
    public TextMeshProUGUI DrawnoText;
}
}
