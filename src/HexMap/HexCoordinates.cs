/*
 * Holds a hex cell position as two cube-coordinate axes, with the third derived so all three
 * always sum to zero. It also caches the matching offset column and row, which the map uses for
 * array lookups and equality.
 */
using System;
using UnityEngine;

namespace HexMap
{
    [Serializable]
    public struct HexCoordinates 
    {
        [SerializeField, HideInInspector] private int x;
        [SerializeField, HideInInspector] private int z;

        private int y;
        

        public int Col;
        public int Row;

        public int X
        {
            get => x;
            private set => x = value;
        }
        public int Z
        {
            get => z;
            private set => z = value;
        }
        public int Y => -x - z;
        
        public HexCoordinates(int x, int z)
        {
            this.x = x;
            this.z = z;
            y = -x - z;

            // Col undoes the half-row shear, e.g. x=-1, z=3 gives Col 0, Row 3.
            // FromOffsetCoordinates subtracts the same row/2, so the col/row pair round-trips
            // exactly.
            Col = x + z / 2;
            Row = z;
        }

        public static HexCoordinates FromOffsetCoordinates(int col, int row)
        {
            return new HexCoordinates(col - row / 2, row);
        }
        public bool Equals(HexCoordinates hex)
        {
            // Equality compares only the cached Col and Row.
            return Equals(hex.Col, hex.Row);
        }

        public bool Equals(int col, int row)
        {
            if (Col == col && Row == row)
            {
                return true;
            }
            return false;
        }
    }
}
