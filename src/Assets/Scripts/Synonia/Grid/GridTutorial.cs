using Assets.Base;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Marks the tutorial's board and reports each converted cell to the tutorial.
    /// </summary>
    public class GridTutorial : MonoBehaviour
    {
        [SerializeField] private TutorialManager tutorialManager;

        public void CheckTutorialIsComplite(IntVector2 position)
        {
            tutorialManager.CheckStep(position);
        }
    }
}
