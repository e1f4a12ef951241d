/*
 * Declares an empty interface that types implement only as a marker.
 */
namespace Assets.Scripts.Synonia.GUI
{
    public interface IDialoisPanelEvents
    {
    }
}
