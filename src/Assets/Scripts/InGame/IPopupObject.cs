/*
 * Contract for popup views that fill themselves from one team's data.
 */
namespace Assets.Scripts.InGame
{
    interface IPopupObject
    {
        void UpdateData(Types.Team team);
    }
}
