/*
 * Fills one scoreboard row with a tint, a rank and the player's stats. Rows are stacked 40 units
 * apart by rank, so rank 3 sits at y -80.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreListPlayer : MonoBehaviour {

	public Text position;
	public Text score;
	public Text kills;
	public Text deaths;
	public Text suicides;

	public void Init(Color c, int pos, int s, int k, int d, int s1){
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-40 * (pos-1)));
		GetComponent<Image>().color = c;
		position.text = "#" + pos;
		score.text = "" + s;
		kills.text = "" + k;
		deaths.text = "" + d;
		suicides.text = "" + s1;
	}
}
