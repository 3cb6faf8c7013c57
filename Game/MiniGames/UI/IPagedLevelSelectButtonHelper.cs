/*
 * Contract for setting a level number together with the levels per page.
 */
namespace MiniGames.UI
{
    public interface IPagedLevelSelectButtonHelper
    {
        void SetButtonLevel(int inLevel, int inLevelsPerPage);
    }
}
