using UnityEngine;
using UnityEngine.UI;

public class PlayerIcon : MonoBehaviour {

	public Image playerColor;
	public Image teamColor;
	public Text scoreText;
	public int score;

	// asigned id to identify with player object and playerinfo in GameController
	public int playerId;

	/// <summary>
	/// The icon shows at most five bullets, whatever the bullet count.
	/// </summary>
	public Image[] bulletImages = new  Image[5];
	Color bulletColor;

	/// <summary>
	/// Without a team, the team marker is hidden.
	/// </summary>
	public void Create(int pid, Color player){
		this.playerId = pid;
		this.bulletColor = player;

		playerColor.color = player;
		teamColor.enabled = false;
	}

	public void Create(int pid, Color player, Color team){
		this.playerId = pid;
		this.bulletColor = player;

		playerColor.color = player;
		teamColor.color = team;
	}

	// change icon about bullets
	public void BulletChange(int numberBullets){
		// With 3 bullets, slots 0 to 2 take the player colour and slots 3 and 4 go white.
		for (int i=0; i<bulletImages.Length; i++) {
			if(i < numberBullets){
				bulletImages[i].color = bulletColor;
			}else{
				// set color to white / transparrant
				bulletImages[i].color = Color.white;
			}
		}
	}

	// change score
	public void UpdatePlayerScore(string t, int s){
		scoreText.text = t;
		score = s;
	}
}
