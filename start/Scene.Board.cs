/*
 * Builds the gameplay part of the scene in code: the background, the main 5x5 board with its
 * pooled item animations, stars and help system, and a separate 3x3 tutorial board. BuildGrid
 * serves both boards: it puts the grid, input, match, spawner and animation components on one
 * object, creates the child objects and prefab templates, and wires them to each other and to
 * Game, Skins and Sound through Set. Each GridAnimations it creates is kept in gridAnimations so
 * the HUD code can later hand it the top star icon. Grid and TutorialGrid are stored on the scene
 * for the other builders.
 */
using System.Collections.Generic;
using Assets.Base;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k;
using UnityEngine;

namespace Start
{
    public partial class Scene
    {
        /// <summary>
        /// Every GridAnimations made by BuildGrid, in build order. BuildHud walks this list to give
        /// each one the top star icon, so only grids built before that walk receive it.
        /// </summary>
        private readonly List<GridAnimations> gridAnimations = new List<GridAnimations>();

        /// <summary>
        /// The gameplay objects: the background, the board and the help system.
        /// </summary>
        private GameObject BuildGameplay()
        {
            // The gameplay root has no parent, so it sits at the scene root beside the canvas.
            var gameplay = Obj("Gameplay", null);
            var background = Obj("Background", gameplay);
            background.AddComponent<SpriteRenderer>();
            Set(Skins, "_backgroundGameObject", background);

            // The main board is 5 by 5 cells. The padding is larger than the tutorial's (-3,
            // -4.5), which matches that board's smaller 3 by 3 size.
            Grid = BuildGrid("Grid", gameplay, new IntVector2(5, 5), new Vector2(-6f, -8f));
            var stars = Grid.gameObject.AddComponent<StarsManager>();
            Set(stars, "grid", Grid);

            // Template for one animated cell: a round sprite, a number TextMesh and a star sprite
            // as children, each handed to GridItemAnimation under its own field.
            var animationPrefab = EngineHost.AsPrefab(new GameObject("GridItemAnimation"));
            var itemAnimation = animationPrefab.AddComponent<GridItemAnimation>();
            var round = Obj("Round", animationPrefab);
            round.AddComponent<SpriteRenderer>();
            var number = Obj("Number", animationPrefab);
            number.AddComponent<TextMesh>();
            var star = Obj("Star", animationPrefab);
            star.AddComponent<SpriteRenderer>();
            Set(itemAnimation, "_roundGameObject", round);
            Set(itemAnimation, "_numberGameObject", number);
            Set(itemAnimation, "_starGameObject", star);
            // The pool lives on the grid object and is sized to 10 copies of the cell animation
            // template.
            var pool = Grid.gameObject.AddComponent<GridPool>();
            Set(pool, "_poolSize", 10);
            Set(pool, "_gridItemGameObject", animationPrefab);

            // The help system holds both the game manager and the grid, and its delay is 10
            // seconds. Game gets the help object back so each side can reach the other.
            var help = Obj("HelpSystem", gameplay);
            Help = help.AddComponent<HelpSystem>();
            Set(Help, "gameManager", Game);
            Set(Help, "grid", Grid);
            Set(Help, "_timeToHelp", 10f);
            Set(Game, "_helpSystemGameObject", help);
            return gameplay;
        }

        /// <summary>
        /// Builds one playable board on a new object named name under parent. Every component that
        /// shares state (Grid, GridInput, GridMatch, GridSpawner, GridAnimations) is on that one
        /// object. The input and the grid receive the same GridMatch instance, so a chain drawn
        /// through the input is matched against the same board. Returns the Grid so callers can
        /// reach the object through grid.gameObject.
        /// </summary>
        private Grid BuildGrid(string name, GameObject parent, IntVector2 size, Vector2 padding)
        {
            var go = Obj(name, parent);
            var grid = go.AddComponent<Grid>();
            var input = go.AddComponent<GridInput>();
            var match = go.AddComponent<GridMatch>();
            go.AddComponent<GridSpawner>();
            var animations = go.AddComponent<GridAnimations>();
            // Recorded so BuildHud can set topStarIcon on the animations of this board too,
            // including the tutorial board.
            gridAnimations.Add(animations);

            var items = Obj("Items", go);
            var lines = Obj("Lines", go);
            lines.AddComponent<LineRenderer>();
            var helper = Obj("GridHelper", go);
            Obj("Round", helper).AddComponent<SpriteRenderer>();
            var itemHelper = helper.AddComponent<GridItemHelper>();
            Set(itemHelper, "_defaultScale", 1f);
            Set(itemHelper, "_paddingColor", new Color(0.1f, 0.1f, 0.1f, 0f));

            // The grid's animations holder is its own object, because GridAnimations was added to
            // go above.
            Set(grid, "_gridAnimationsGameObject", go);
            Set(grid, "sizeGrid", size);
            Set(grid, "_itemsPaddingVector2", new Vector2(0.1f, 0.1f));
            Set(grid, "_gridPaddingVector2", padding);
            Set(grid, "_gridItemsGroupGameObject", items);
            Set(grid, "gridMatch", match);
            Set(grid, "gameManager", Game);
            Set(grid, "gameSkins", Skins);

            // A line template for GridInput; the Lines child collects the drawn segments, and the
            // -1 z offset below places them in front of the items.
            var linePrefab = EngineHost.AsPrefab(new GameObject("GridLine"));
            linePrefab.AddComponent<LineRenderer>();
            Set(input, "_linesGroupGameObject", lines);
            Set(input, "_gridHelperGameObject", helper);
            Set(input, "_lineRenderPadding", new Vector3(0f, 0f, -1f));
            Set(input, "_gridLineGameObject", linePrefab);
            Set(input, "_gridHelper", true);
            Set(input, "gridMatch", match);

            // Two particle objects for GridMatch, named Boom0 and Boom1 and created with the false
            // flag.
            var booms = new GameObject[2];
            for (int i = 0; i < booms.Length; i++)
            {
                booms[i] = Obj("Boom" + i, go, false);
                booms[i].AddComponent<ParticleSystem>();
            }
            Set(match, "boomParticles", booms);
            Set(match, "soundManager", Sound);

            // Templates GridAnimations copies when it animates: a flying star and a copy of an
            // item's round sprite. Each is a bare SpriteRenderer.
            var starPrefab = EngineHost.AsPrefab(new GameObject("FlyingStar"));
            starPrefab.AddComponent<SpriteRenderer>();
            var roundPrefab = EngineHost.AsPrefab(new GameObject("RoundCopy"));
            roundPrefab.AddComponent<SpriteRenderer>();
            Set(animations, "_gridGameObject", go);
            Set(animations, "_gameSkinsGameObject", Skins.gameObject);
            Set(animations, "_starGameObject", starPrefab);
            Set(animations, "_griditemRoundGameObject", roundPrefab);
            Set(animations, "_gridItemSpeed", 0.1f);
            return grid;
        }

        /// <summary>
        /// The first-launch tutorial: its own 3x3 board and three steps, each with its board
        /// (column-major, bottom to top) and the chain to draw, which ends on the cell to convert.
        /// </summary>
        private void BuildTutorial()
        {
            // The tutorial root has no parent and holds its own grid, a pointer sprite and the
            // TutorialManager. Its UI sits apart under Canvas, and Game gets both objects.
            TutorialObject = Obj("Tutorial", null, false);
            var manager = TutorialObject.AddComponent<TutorialManager>();
            TutorialGrid = BuildGrid("TutorialGrid", TutorialObject, new IntVector2(3, 3), new Vector2(-3f, -4.5f));
            Set(TutorialGrid.gameObject.AddComponent<GridTutorial>(), "tutorialManager", manager);
            var pointer = Obj("Pointer", TutorialObject);
            pointer.AddComponent<SpriteRenderer>();

            var tutorialUI = UiObj("TutorialUI", Canvas, false);
            // Each Step gives start cell, end cell and the number for that step. Step 1 draws from
            // (0,0) to (0,1) with number 4.
            var events = new List<TutorialEvent>
            {
                Step(0, 0, 0, 1, 4),
                Step(0, 1, 1, 0, 8),
                Step(1, 0, 2, 0, 32)
            };
            // Three boards of 9 values, one per step, in the layout the summary states, so cell
            // (x, y) of step s is at s*9 + x*3 + y. For step 1, start (0,0) is index 0 and end
            // (0,1) is index 1, and both hold 2. For step 2, start (0,1) is index 9+1 = 10 and end
            // (1,0) is index 9+3 = 12, and both hold 4.
            var fields = new List<int>
            {
                2, 2, 4, 4, 8, 16, 8, 8, 16,
                4, 4, 2, 4, 8, 16, 8, 8, 16,
                2, 4, 2, 8, 8, 16, 8, 8, 16
            };
            Set(manager, "game", Game);
            Set(manager, "grid", TutorialGrid);
            Set(manager, "_events", events);
            Set(manager, "_fields", fields);
            Set(manager, "_stepDelay", 1.5f);
            Set(manager, "message", Label("TutorialMessage", tutorialUI));
            Set(manager, "pointer", pointer.transform);
            Set(manager, "closeButton", Btn("TutorialClose", tutorialUI, manager.Close).gameObject);
            Set(Game, "_tutorialGameObject", TutorialObject);
            Set(Game, "_tutorialUIGameObject", tutorialUI);
        }

        /// <summary>
        /// The event's _x and _y take the end cell, so the cell the summary calls the one to
        /// convert is always the chain's last cell. Step(1, 0, 2, 0, 32) gives _x 2, _y 0, start
        /// (1, 0) and end (2, 0).
        /// </summary>
        private static TutorialEvent Step(int startX, int startY, int endX, int endY, int number)
        {
            return Make<TutorialEvent>("_x", endX, "_y", endY, "_number", number,
                "_startPoistionX", startX, "_startPoistionY", startY, "_endPoistionX", endX, "_endPoistionY", endY);
        }
    }
}
