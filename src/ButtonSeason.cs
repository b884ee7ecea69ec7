using UnityEngine;
using KingdomsClient;

/// <summary>
/// Tags a button with the season it stands for; the field holds the only data and no behaviour is
/// attached here.
/// </summary>
public class ButtonSeason : MonoBehaviour {

	public SeasonType Season;
}
