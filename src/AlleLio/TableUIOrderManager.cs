/*
 * Moves leftTable between two parent transforms and makes it the last child, so it draws above its
 * new siblings in the UI. Passing false to SetParent keeps its local position, rotation and scale
 * instead of its world placement.
 */
using UnityEngine;

namespace AlleLio
{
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
}
