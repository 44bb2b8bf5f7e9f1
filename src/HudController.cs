/*
 * Builds and updates the in-game HUD: team score labels, the timer text, the kill-message panel,
 * player icons ordered by score, and the end-of-match score list with its menu buttons. Most
 * methods are RPC targets called through this object's NetworkView, so each peer builds and
 * updates its own copy of these elements. Setup must run before SetTimer, SetRound, HideTimer and
 * UpdateTeamScore, because it creates the text fields they write to. GenerateScorelist must come
 * before SetHeadScorelist and GenerateScoreListItem, which write into the list it creates.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using MySuper;
using UnityEngine.EventSystems;

public class HudController : MonoBehaviour {
    private GameController gameController;
    private PlayerController playerController;

    public GameObject[] scoreTeam_prefab=new GameObject[2];
    public GameObject hud;
    public GameObject timer_prefab;
    public GameObject scorelist_prefab;
    public GameObject scorelistplayer_prefab;
    public GameObject playerIcon_prefab;
    public GameObject messages_prefab;

    private Text[] scoreTeamsText;
    public EventSystem eventsystem;
    private Text timerText;
    private KillMessages killMessages;
    private GameObject scorelist;

    private List<PlayerIcon> playerIcons=new List<PlayerIcon>();
    
    public void CreatePlayerIcons(List<PlayerInfo> playerInfo){
        foreach (PlayerInfo info in playerInfo){
            // One RPC per player, so every peer, this one included, builds each icon through
            // CreatePlayerIcon.
            GetComponent<NetworkView>().RPC("CreatePlayerIcon",RPCMode.All,info.playerColor,info.playerId,info.teamId);
        }
    }

    [RPC]
    private void CreatePlayerIcon(int playerColor, int playerId, int teamId){
        GameObject go=Instantiate(playerIcon_prefab);
        RectTransform t=go.GetComponent<RectTransform>();

        PlayerIcon p=go.GetComponent<PlayerIcon>();

        Themes themes=GameObject.Find("Theme").GetComponent<Themes>();

        playerIcons.Add(p);

        t.SetParent(hud.transform,false);
        // The first position stacks icons 70 units apart by player id, so id 3 sits at y=-170;
        // OrderPlayerIcons below then replaces it.
        t.anchoredPosition=new Vector2(80,-30-70*(playerId-1));

        // Team 0 means no team, so the team stripe is hidden and only the player colour is used;
        // teams 1 and 2 tint the stripe and pass the team colour as well.
        if(teamId==0){
            go.transform.Find("TeamColor").gameObject.GetComponent<Image>().enabled=false;
            p.Create(playerId,themes.GetPlayerColor(playerColor));
        } else if(teamId==1){
            go.transform.Find("TeamColor").gameObject.GetComponent<Image>().color=themes.GetTeamColor(teamId);
            p.Create(playerId,themes.GetPlayerColor(playerColor),themes.GetTeamColor(teamId));
        } else if(teamId==2){
            go.transform.Find("TeamColor").gameObject.GetComponent<Image>().color=themes.GetTeamColor(teamId);
            p.Create(playerId,themes.GetPlayerColor(playerColor),themes.GetTeamColor(teamId));
        }

        OrderPlayerIcons();
    }

    [RPC]
    public void Setup(string gameMode){
        // The two controllers are looked up once, on the object named Logic, and then reused.
        if(gameController==null){
            gameController=GameObject.Find("Logic").GetComponent<GameController>();
            playerController=GameObject.Find("Logic").GetComponent<PlayerController>();
        }

        // The array is sized to match the prefabs even outside team modes, where its entries stay
        // null.
        scoreTeamsText=new Text[scoreTeam_prefab.Length];

        GameObject go;

        if(gameMode=="Team Deathmatch" || gameMode=="Capture the flag"){
            for(int i=0;i<scoreTeam_prefab.Length;i++){
                go=Instantiate(scoreTeam_prefab[i]);
                // Prefab i gets the colour of team i+1, so the array order matches the 1-based
                // team ids.
                go.transform.Find("Image").GetComponent<Image>().color=GameObject.Find("Theme").GetComponent<Themes>().GetTeamColor(i+1);
                scoreTeamsText[i]=go.GetComponent<Text>();
                go.GetComponent<RectTransform>().SetParent(hud.transform,false);
            }
        }
        go=Instantiate(timer_prefab);
        timerText=go.GetComponent<Text>();
        go.GetComponent<RectTransform>().SetParent(GameObject.Find("Hud").transform,false);

        go=Instantiate(messages_prefab);
        go.name="Messages";
        killMessages=go.GetComponent<KillMessages>();
        go.GetComponent<RectTransform>().SetParent(GameObject.Find("Hud").transform,false);
    }

    [RPC]
    public void HideTimer(){
        timerText.enabled=false;
    }

    [RPC]
    public void HideScoreBoard(){
        foreach (PlayerIcon p in playerIcons){
            p.gameObject.active=false;
        }
    }

    [RPC]
    public void SetTimer(int sec){
        // Formats as m:ss, padding seconds under 10: 65 gives "1:05" and 120 gives "2:00".
        if (sec % 60 < 10){
            timerText.text=(sec / 60).ToString()+":0"+(sec % 60).ToString();
        } else {
            timerText.text=(sec / 60).ToString()+":"+(sec % 60).ToString();
        }
    }

    [RPC]
    private void SetPlayerIconBullets(int playerId, int value){
        foreach (PlayerIcon p in playerIcons){
            // Only the first icon with a matching id is changed.
            if(p.playerId==playerId){
                p.BulletChange(value);
                return;
            }
        }
    }

    [RPC]
    public void SetRound(int round){
        // Uses the same text as the clock, so the round label replaces the time.
        timerText.text="ROUND "+round;
    }

    [RPC]
    public void UpdateTeamScore(int teamId, int points){
        // Scores from 0 to 9 get a leading zero, so 7 becomes "07"; negative scores and scores of
        // 10 or more are shown as they are, such as "-3" or "12".
        if (points >= 0 && points < 10){
            scoreTeamsText[teamId-1].text="0"+points;
        } else {
            scoreTeamsText[teamId-1].text=""+points;
        }
    }

    [RPC]
    public void UpdatePlayerScore(int playerId){
            // The text and score come from the local PlayerController and are then broadcast, so
            // every peer shows the values found on the peer that made this call.
            GetComponent<NetworkView>().RPC("UpdatePlayerScores",RPCMode.All,playerId,playerController.GetPlayerScoreText(playerId),playerController.GetPlayerScore(playerId));
    }

    [RPC]
    private void UpdatePlayerScores(int playerId, string str, int s){
        // An empty text means there is nothing to show (a client has no scores), and the icons are
        // left as they are; -1 is a real score after a suicide.
        if(str==string.Empty){
            return;
        }

        // Changes the first icon whose id matches, then re-sorts, since the score may have changed
        // the order.
        foreach (PlayerIcon p in playerIcons){
            if(p.playerId==playerId){
                p.UpdatePlayerScore(str,s);
                break;
            }
        }

        OrderPlayerIcons();
    }

    [RPC]
    private void CreateKillMessage(int pid1, int pc1, int pid2, int pc2){
    }

    public void OrderPlayerIcons(){
        playerIcons.Sort(delegate(PlayerIcon i, PlayerIcon j){ 
            // Compares j to i to sort by score from highest to lowest; List.Sort is not stable, so
            // icons with equal scores may swap places.
            return j.score.CompareTo(i.score); 
        });

        for(int i=0;i<playerIcons.Count;i++){
            RectTransform temp=playerIcons[i].gameObject.GetComponent<RectTransform>();

            // Icons sit 70 apart, and the whole column moves up 40 for each icon; with 4 icons
            // they sit at y=130, 60, -10 and -80.
            temp.anchoredPosition=new Vector2(80,-30-70*i+playerIcons.Count*40);
        }
    }

    [RPC]
    private void SetHeadScorelist(string gameMode, int team1Score, int team2Score){
        // The heading is set only in team modes, and equal scores give a tie; in other modes the
        // prefab's heading text is left unchanged.
        if(gameMode=="Team Deathmatch" || gameMode=="Capture the flag"){
            if(team1Score>team2Score){
                scorelist.transform.Find("HEAD").GetComponent<Text>().text=GameObject.Find("Theme").GetComponent<Themes>().GetTeamName(1)+" team wins!";
            } else if(team2Score>team1Score){
                scorelist.transform.Find("HEAD").GetComponent<Text>().text=GameObject.Find("Theme").GetComponent<Themes>().GetTeamName(2)+" team wins!";
            } else{
                scorelist.transform.Find("HEAD").GetComponent<Text>().text="It's a tie!";   
            }
        }
    }

    [RPC]
    private void GenerateScorelist(){
        scorelist=Instantiate(scorelist_prefab);
        scorelist.GetComponent<RectTransform>().SetParent(GameObject.Find("Hud").transform,false);
    }

    [RPC]
    public void GenerateScoreListItem(int playerColor, int i, int score, int kills, int deaths, int suicides){
        GameObject go=Instantiate(scorelistplayer_prefab);
        // Each row goes under the score list; the zero-based index i is shown as i+1.
        go.GetComponent<RectTransform>().SetParent(scorelist.transform,false);

        go.GetComponent<ScoreListPlayer>().Init(GameObject.Find("Theme").GetComponent<Themes>().GetPlayerColor(playerColor),i+1,score,kills,deaths,suicides);
    }

    [RPC]
    private void StartShowMenuButtons(){
        StartCoroutine("ShowMenuButtonsMP");
    }

    IEnumerator ShowMenuButtonsMP(){
        GameObject go;
        // Clients wait 3 seconds and the host 5 before showing their own button set, then the
        // event system is enabled so the buttons take input.
        if(Network.isClient){
            yield return new WaitForSeconds(3);
            go=(GameObject)MySuperClass.Find("ButtonsClient", typeof(GameObject));
        } else {
            yield return new WaitForSeconds(5);
            go=(GameObject)MySuperClass.Find("ButtonsServer", typeof(GameObject));
        }
        go.SetActive(true);
        eventsystem.enabled=true;
        
    }

    /// <summary>
    /// This single-player version is started directly by GameController after a 5-second wait.
    /// </summary>
    IEnumerator ShowMenuButtons(){
        yield return new WaitForSeconds(5);
        GameObject go=(GameObject)MySuperClass.Find("Buttons", typeof(GameObject));

        go.SetActive(true);
        eventsystem.enabled=true;
    }
}
