/*
 * Singleton feed that instantiates a LocalKillLogEntry for each AddLog call, places it at the top
 * of its parent and destroys it after MessageLifetime seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalKillLog : MonoBehaviour
{
    public static LocalKillLog instance;
    public GameObject   LogObject;
    public int          MaxMessages = 5;
    public float        MessageLifetime = 5f;

    List<GameObject>    m_activeLogs = new List<GameObject>();

    void Start()
    {
        instance = this;
    }

    public void AddLog(string msg, int score)
    {
        // Once more than MaxMessages entries are tracked, the oldest is destroyed early to make
        // room.
        if(m_activeLogs.Count > MaxMessages)
        {
            Destroy(m_activeLogs[0]);
            m_activeLogs.RemoveAt(0);
        }

        var spawn = Instantiate(LogObject, transform);
        spawn.GetComponent<LocalKillLogEntry>().Setup(msg, score);
        spawn.transform.SetAsFirstSibling();
        Destroy(spawn, MessageLifetime);
        spawn.SetActive(true);
        m_activeLogs.Add(spawn);
    }
}
