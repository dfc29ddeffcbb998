// Stand-in for PUN (Photon Unity Networking, classic): Photon.MonoBehaviour.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView m_view;

        public PhotonView photonView
        {
            get
            {
                if (ReferenceEquals(m_view, null)) m_view = GetComponent<PhotonView>();
                return m_view;
            }
        }
    }
}
