/*
 * Singleton feed that writes each AddLog message into a new Text object at the top of its parent
 * and destroys it after MessageLifetime seconds. Once more than MaxMessages are tracked, it drops
 * the oldest early.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RemoteKillLog : MonoBehaviour
{
    public static RemoteKillLog instance;
    public GameObject LogObject;
    public int MaxMessages = 5;
    public float MessageLifetime = 5f;

    List<GameObject> m_activeLogs = new List<GameObject>();

    void Start()
    {
        instance = this;
    }

    public void AddLog(string msg)
    {
        if (m_activeLogs.Count > MaxMessages)
        {
            Destroy(m_activeLogs[0]);
            m_activeLogs.RemoveAt(0);
        }

        var spawn = Instantiate(LogObject, transform);
        spawn.GetComponent<Text>().text = msg;
        spawn.transform.SetAsFirstSibling();
        Destroy(spawn, MessageLifetime);
        spawn.SetActive(true);
        m_activeLogs.Add(spawn);
    }
}
