/*
 * Declares the board's contracts: item removal and column checks, the chain that input is taking
 * together with its power-ups, and an empty spawner role.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Grid
{
    public interface IGridEvents
    {
        /// <summary>
        /// Indexed [x, y] by cell, as TutorialManager reads pointer positions from it.
        /// </summary>
        Vector2[,] GetGridItemPositions();
        void RemoveItem(GridItem takenGridItem, GridItem removeGridItem);
        void RemoveItem(GridItem removeGridItem);
        void CheckAllItemsInColumnsHaveGround(List<int> needToCheckColumns);
        void ItemMatchComplete(List<int> needToCheckColumns);
    }

    public interface IGridInputEvents
    {
        int TakenItemsSize();
        GridItem LastTakenItemOrNull();
        GridItem FirstTakenGameObject();
        bool IsBlockInput();
        void PlaceAllItemsTo(GridItem gridItem);
        void TakeItem(GridItem gridItem);
        void X2PowerUp(GridItem item);
        void HammerPowerUp(GridItem item);
    }

    public interface IGridSpawnerEvents
    {
    }
}
