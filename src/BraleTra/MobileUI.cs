using UnityEngine;

namespace BraleTra
{
    public class MobileUI : MonoBehaviour
    {
        public bool isMobile;
        public GameObject m_LeftTable;
        public GameObject m_RightTable;

        private void Start()
        {
            if (isMobile)
            {
                TableStretch();
            }
        }

        public void TableStretch()
        {
            Vector3 newScaleLeftTable = m_LeftTable.transform.localScale;
            newScaleLeftTable.x = 1.2f; // Set X to a fixed value
            m_LeftTable.transform.localScale = newScaleLeftTable;

            Vector3 newScaleRightTable = m_RightTable.transform.localScale;
            newScaleRightTable.x = 1.2f; // Set X to a fixed value
            m_RightTable.transform.localScale = newScaleRightTable;
        }
    }
}
