/*
 * Moves leftTable between two parents and makes it the last sibling, so it draws above the other
 * children. Passing false keeps its local layout values rather than its world position.
 */
using UnityEngine;

public class TableUIOrderManager : MonoBehaviour
{
    public Transform upParent;
    public Transform downParent;
    public GameObject leftTable;

    public void MoveLeftTableToUpParent()
    {
        if (leftTable != null && upParent != null)
        {
            leftTable.transform.SetParent(upParent, false);
            leftTable.transform.SetAsLastSibling();
        }
    }

    public void MoveLeftTableToDownParent()
    {
        if (leftTable != null && downParent != null)
        {
            leftTable.transform.SetParent(downParent, false);
            leftTable.transform.SetAsLastSibling();
        }
    }
}
