/*
 * Network-instantiates a level prefab and sorts its spawn points into two shuffled team lists,
 * which are read later by team id.
 */
using UnityEngine;
using System.Collections.Generic;

using MySuper;

public class LevelController : MonoBehaviour {
    public GameObject[] levels;

    private List<Spawnpoint> team1=new List<Spawnpoint>();
    private List<Spawnpoint> team2=new List<Spawnpoint>();

    public void SpawnLevel(int levelId, string gameMode){
        if(levelId==-1){
            // With ints, Random.Range excludes its upper bound, so the index always falls inside
            // levels.
            levelId=Random.Range(0,levels.Length);
        }


        GameObject go=Network.Instantiate(levels[levelId], levels[levelId].transform.position,levels[levelId].transform.rotation, 0) as GameObject;

        Spawnpoint[] spawnpoints=go.GetComponent<Level>().spawnPoints;

        foreach(Spawnpoint s in spawnpoints){
            // In free-for-all modes, every spawn point goes to team1 whatever its teamId;
            // otherwise teamId 2 goes to team2 and every other id goes to team1.
            if(gameMode=="Deathmatch" || gameMode=="Last Man Standing"){
                team1.Add(s);
            } else if(s.teamId==2){
                team2.Add(s);
            } else {
                team1.Add(s);
            }
            
        }
        // Flags are removed on all peers in every mode except Capture the flag.
        if(gameMode != "Capture the flag"){
            Flag[] flags=go.GetComponent<Level>().flags;
            foreach(Flag f in flags){
                f.GetComponent<NetworkView>().RPC("DestroyFlag",RPCMode.All);
            }
        }
        team1.Shuffle();
        team2.Shuffle();
    }

    public List<Spawnpoint> GetSpawnpointsTeam(int teamId){
        if(teamId==2){
            return team2;
        }
        return team1;
    }
}
