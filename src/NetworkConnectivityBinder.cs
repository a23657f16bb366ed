/*
 * Hands this scene's message box to the persistent NetworkConnectivity instance, which must
 * already exist.
 */
using UnityEngine;
using TMPro;

public class NetworkConnectivityBinder : MonoBehaviour
{
    public TextMeshProUGUI messgaeBox;

    void Start()
    {
        NetworkConnectivity.Instance.m_MessageBox = messgaeBox;
    }
}
