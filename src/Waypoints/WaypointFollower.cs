using System.Linq;
using UnityEngine;

namespace Waypoints
{
    /// <summary>
    /// Runs the scene's "Waypoints" object: its children are chunks, their children waypoints.
    /// After the last chunk it starts chunk 0 again, and each such lap pays AthleteMoneyGrowth.
    /// </summary>
    public class WaypointFollower : MonoBehaviour
    {
        public bool isFirst;
        public int CurrentWaypointChunkIndex;
        public int CurrentFollowIndex;
        private Transform[][] Chunks;

        public int ChunksLength
        {
            get
            {
                return Chunks.Length;
            }
        }

        private void Awake()
        {
            Chunks = GameObject.Find("Waypoints").transform.Cast<Transform>().Select(chunk => chunk.Cast<Transform>().ToArray()).ToArray();
        }

        public void Follow(int chunk)
        {
            CurrentWaypointChunkIndex = chunk;
            CurrentFollowIndex = 0;
        }

        private void Update()
        {
            // The speed scale EarnPerSeconds uses: 1.5 at speed 0 to 5.0 at speed 100.
            var speedLevel = GameInfo.current.location[GameInfo.current.CurrentLocation].SpeedLevel;
            var target = Chunks[CurrentWaypointChunkIndex][CurrentFollowIndex].position;
            transform.position = Vector3.MoveTowards(transform.position, target, (1.5f + 3.5f * (speedLevel / 100f)) * Time.deltaTime);
            if (Vector3.Distance(transform.position, target) > 0.001f)
                return;

            CurrentFollowIndex++;
            if (CurrentFollowIndex < Chunks[CurrentWaypointChunkIndex].Length)
                return;

            Follow((CurrentWaypointChunkIndex + 1) % Chunks.Length);
            if (CurrentWaypointChunkIndex == 0)
            {
                GameInfo.current.MoneyUp(GameInfo.current.AthleteMoneyGrowth);
            }
        }
    }
}
