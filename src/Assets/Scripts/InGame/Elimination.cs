/*
 * Fills a popup's text and logo fields from a Team: its name, a rank read from one of its players,
 * its elimination count, and its logo looked up by team id in the shared controller's utilities.
 */
using Assets.Scripts.InGame.Types;
using Assets.Scripts.Types;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.InGame
{
    class Elimination : MonoBehaviour, IPopupObject {
        [SerializeField] private TextMeshProUGUI TeamName;
        [SerializeField] private Image TeamLogo;
        [SerializeField] private TextMeshProUGUI Rank;
        [SerializeField] private TextMeshProUGUI Elims;

        public void UpdateData(Team team) {
            InGameController inGameController = InGameController.Instance;
            TeamName.text = team.Name;
            // The rank comes from the first entry of the player dictionary. "00" pads it to two
            // digits, so rank 3 shows as "#03".
            Rank.text = "#" + team.players_dictionary.FirstOrDefault().Value.rank.ToString("00");
            Elims.text = team.Elims.ToString("00");
            // With no loaded logo for this id, the image keeps whatever sprite it already had.
            if(inGameController.utilities.TeamLogos.ContainsKey(team.TeamId)) {
                TeamLogo.sprite = inGameController.utilities.TeamLogos[team.TeamId].sprite;
            }
        }
    }
}
