// Stand-in for PUN (Photon Unity Networking, classic): PhotonStream for OnPhotonSerializeView.
using System.Collections.Generic;

public class PhotonStream
{
    internal readonly List<object> m_data;
    int m_next;

    public PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        m_data = incoming == null ? new List<object>() : new List<object>(incoming);
    }

    public bool isWriting { get; private set; }
    public bool isReading => !isWriting;
    public int Count => m_data.Count;

    public void SendNext(object obj) { if (isWriting) m_data.Add(obj); }
    /// <summary>
    /// Reading past the end gives null here, where PUN classic throws.
    /// </summary>
    public object ReceiveNext() => isWriting || m_next >= m_data.Count ? null : m_data[m_next++];
}
