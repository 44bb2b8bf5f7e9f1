/*
 * Holds a bullet prefab reference and a networked bullet-creation call with an empty body.
 */
using UnityEngine;

public class BulletController : MonoBehaviour {
    public GameObject bullet;

    [RPC]
    private void CreateBullet(){
    }
}
