/*
 * A pickup whose Active and Class come from the BotItemOfInterest base. Pickups placed on the map
 * hide themselves when taken and return after RespawnTime: on their own when offline, and through
 * RPCs in a Photon room, where the master client triggers the shared respawn. Dynamically created
 * pickups expire after half of RespawnTime or are destroyed when taken. Attack-point pickups also
 * call AddPoint_Defence on Start.
 */
using UnityEngine;
using System.Collections;

public class pickupScript : BotItemOfInterest
{
    public float Amount;
    public float RespawnTime = 25;
    public bool PlacedOnMap;
    public GameObject VisualObj;

    // Use this for initialization
    void Start()
    {
        if (PlacedOnMap)
        {
            // In a room, a map pickup without a PhotonView cannot send its take and respawn RPCs,
            // so it removes itself.
            if (PhotonNetwork.inRoom && photonView == null)
            {
                Destroy(gameObject);
                return;
            }
            Active = true;
            // Leaves this object's own collider, which Respawn toggles, as the only collider, and
            // the kinematic body keeps the pickup from moving.
            Destroy(VisualObj.GetComponent<Collider>());
            GetComponent<Rigidbody>().isKinematic = true;
        }


        if (Class == pickupType.AttackPoint)
        {
            AddPoint_Defence();
        }
    }

    void OnDynamicCreation()
    {
        Active = true;
        // With the default RespawnTime of 25, a dynamic pickup lasts 12.5 seconds unless it is
        // taken first.
        Invoke("Destroy", RespawnTime * 0.5f);
    }

    void Destroy()
    {
        Active = false;
        Destroy(gameObject);
    }

    public void Take(Damageable Combatant)
    {
        switch (Class)
        {
            case pickupType.Health:
                {
                    break;
                }
            case pickupType.Coin:
                {
                    break;
                }
            case pickupType.Weapon:
                {
                    break;
                }
        }

        if (PlacedOnMap)
        {
            if (!PhotonNetwork.inRoom)
            {
                StartCoroutine(Respawn());
            }
            else
            {
                // The taker runs Respawn locally and on the other clients through the RPC, so
                // every client hides the pickup; only the master client later sends OnRespawn to
                // all of them.
                OnTakeWeapon();
                photonView.RPC("OnTakeWeapon", PhotonTargets.Others, new object[] { });
            }
        }
        else
        {
            Destroy(gameObject);
        }

        if (GetComponent<AudioSource>() != null)
        {
            // A dynamic pickup is destroyed at the frame's end, so its sound plays on at its point.
            if (PlacedOnMap) GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            else AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, transform.position);
        }
    }

    IEnumerator Respawn()
    {
        Active = false;
        VisualObj.SetActive(false);
        GetComponent<Collider>().enabled = false;

        yield return new WaitForSeconds(RespawnTime);

        // Offline the pickup reappears on its own, but in a room the non-master clients stay
        // hidden until OnRespawn arrives.
        if (!PhotonNetwork.inRoom)
        {
            VisualObj.SetActive(true);
            GetComponent<Collider>().enabled = true;
            Active = true;
        }
        else
        {
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("OnRespawn", PhotonTargets.All, new object[] { });
            }
        }
    }

    [PunRPC]
    public void OnTakeWeapon()
    {
        StartCoroutine(Respawn());
    }

    [PunRPC]
    public void OnRespawn()
    {
        VisualObj.SetActive(true);
        GetComponent<Collider>().enabled = true;
        Active = true;
    }

}
