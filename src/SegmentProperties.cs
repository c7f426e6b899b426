/*
 * Describes a level segment: its score, its camera settings, and the connector transforms used to
 * place it against neighbouring segments. Points add BasePoints to the points of every child
 * Difficulty, then scale the sum by their multiplier points. Room length is the z gap between
 * Entrance and Exit and is cached on first read. Setting it moves Exit, and OnEnable may lengthen
 * it by a random amount. The snap methods either compute or apply the placement that puts one of
 * this segment's connectors on the matching connector of another segment.
 */
using UnityEngine;

namespace Skeletomb
{
    public class SegmentProperties : MonoBehaviour
    {
        [System.NonSerialized]
        public WorldBuilderSegment Segment;

        public bool CheckpointAllowed = true;
        public int BasePoints;
        public CameraStyle CameraStyle;

        public Transform CameraFocusPoint;
        public RoomConnector Entrance;
        public RoomConnector Exit;
        public RoomConnector LeftSide;
        public RoomConnector RightSide;

        [Range(0, 10)]
        public int RandomLengthIncrease = 0;

        /// <summary>
        /// A value of -1 marks the length as not yet computed; the RoomLength getter fills it on
        /// first read.
        /// </summary>
        private float roomLength = -1f;

        public int TotalPoints
        {
            get
            {
                int totalPoints = this.BasePoints;
                int multiplierPoints = 0;

                foreach (Difficulty difficulty in this.GetComponentsInChildren<Difficulty>())
                {
                    totalPoints += difficulty.Points;
                    multiplierPoints += difficulty.MultiplierPoints;
                }

                // Example: BasePoints 10 and two Difficulty components with 5 points and 1
                // multiplier point each give (10+5+5) * (2+1) = 60. A multiplier total of -1 or
                // less still gives a factor of 1.
                return totalPoints * Mathf.Max(1, (multiplierPoints + 1));
            }
        }

        public float RoomLength
        {
            get
            {
                if (this.roomLength < 0f)
                {
                    // Falls back to 1 when either connector is missing. Because 1 is not negative,
                    // that value stays cached even if connectors are assigned later.
                    this.roomLength = this.Exit != null && this.Entrance != null ?
                        this.Exit.transform.position.z - this.Entrance.transform.position.z : 1f;
                }

                return this.roomLength;
            }

            set
            {
                // Needs both Exit and Entrance. Exit moves along z only, so its distance from
                // Entrance equals the new length.
                this.roomLength = value;
                Vector3 exit = this.Exit.transform.position;
                exit.z = this.Entrance.transform.position.z + this.roomLength;
                this.Exit.transform.position = exit;
            }
        }

        public bool HasLeftSide
        {
            get
            {
                return LeftSide != null;
            }
        }

        public bool HasRightSide
        {
            get
            {
                return RightSide != null;
            }
        }

        void OnEnable()
        {
            if (RandomLengthIncrease > 0)
            {
                // put a semi-random length along with every prefab instance
                int randInc = Random.Range(0, RandomLengthIncrease);
                // Random.Range with int arguments excludes the maximum, so the increase is 0 to
                // RandomLengthIncrease-1. The += reads the getter first, then the setter moves
                // Exit.
                RoomLength += randInc;
            }
        }

        /// <summary>
        /// Places this segment after otherRoom: this Entrance goes onto their Exit. The other three
        /// position methods pair connectors the same way.
        /// </summary>
        public Vector3 SnapAfterPosition(SegmentProperties otherRoom)
        {
            return SnapTogetherPosition(Entrance, otherRoom.Exit);
        }

        public Vector3 SnapBeforePosition(SegmentProperties otherRoom)
        {
            return SnapTogetherPosition(Exit, otherRoom.Entrance);
        }

        public Vector3 SnapLeftPosition(SegmentProperties otherRoom)
        {
            return SnapTogetherPosition(RightSide, otherRoom.LeftSide);
        }

        public Vector3 SnapRightPosition(SegmentProperties otherRoom)
        {
            return SnapTogetherPosition(LeftSide, otherRoom.RightSide);
        }

        private Vector3 SnapTogetherPosition(RoomConnector thisConnector, RoomConnector thatConnector)
        {
            // Returns where this segment's origin must go so that its connector lands on the other
            // one. It subtracts the connector's local offset, which matches its world offset only
            // for a direct, unrotated, unscaled child.
            return thatConnector.transform.position - thisConnector.transform.localPosition;
        }

        public void SnapAfter(SegmentProperties otherRoom)
        {
            SnapTogether(this.Entrance, otherRoom.Exit);
        }

        public void SnapBefore(SegmentProperties otherRoom)
        {
            SnapTogether(this.Exit, otherRoom.Entrance);
        }

        public void SnapLeft(SegmentProperties otherRoom)
        {
            SnapTogether(this.RightSide, otherRoom.LeftSide);
        }

        public void SnapRight(SegmentProperties otherRoom)
        {
            SnapTogether(this.LeftSide, otherRoom.RightSide);
        }

        private void SnapTogether(RoomConnector thisConnector, RoomConnector thatConnector)
        {
            // Moves the whole segment by the gap between the two connectors' world positions, so
            // thisConnector ends exactly on thatConnector.
            this.transform.position += thatConnector.transform.position - thisConnector.transform.position;
        }
    }
}
