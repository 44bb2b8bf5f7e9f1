/*
 * Drives a scoreboard panel with a timer text and team score texts, using the same formats as the
 * HUD: an m:ss clock, two-digit team scores and stacked player icons. Setup colours the team score
 * images in team modes and hides them in other modes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScoreBoard : MonoBehaviour {

    public Text timer;
    public Text[] teamScore;

    private GameController gameController;
    private List<PlayerIcon> playerIcons = new List<PlayerIcon>();

    public GameObject playerIcon_prefab;

    public void Setup(GameController gc, string gameMode){
        gameController=gc;

        for(int i=0;i<teamScore.Length;i++){
            if(gameMode=="Team Deathmatch" || gameMode=="Capture the flag"){
                // Entry i takes the colour of team i+1, because team ids start at 1.
                teamScore[i].transform.Find("Image").GetComponent<Image>().color=gameController.GetTeamColor(i+1);
            } else{
                teamScore[i].gameObject.active=false;
            }
        }
    }

    public void HideTimer(){
        timer.enabled=false;
    }

    public void HideScoreBoard(){
        foreach (PlayerIcon p in playerIcons){
            p.gameObject.active=false;
        }
    }

    [RPC]
    public void SetTimer(int sec){
        // For example, 125 seconds shows as "2:05".
        if (sec % 60 < 10){
            timer.text=(sec / 60).ToString()+":0"+(sec % 60).ToString();
        } else {
            timer.text=(sec / 60).ToString()+":"+(sec % 60).ToString();
        }
    }

    public void SetRound(int round){
        timer.text="ROUND "+round;
    }

    public void AddScore(int teamId, int points){
        if (points >= 0 && points < 10){
            // Team ids are 1-based here; a score of 5 shows as "05" and 12 as "12".
            teamScore[teamId-1].text="0"+points;
        } else {
            teamScore[teamId-1].text=""+points;
        }
    }

    public void OrderPlayerIcons(){
        // Same layout as the HUD's OrderPlayerIcons, but the icons are placed in list order
        // without sorting.
        for(int i=0;i<playerIcons.Count;i++){
            RectTransform temp=playerIcons[i].gameObject.GetComponent<RectTransform>();

            temp.anchoredPosition=new Vector2(80,-30-70*i+playerIcons.Count*40);
        }
    }
}
