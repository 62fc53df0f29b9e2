using System.Linq;
using Utils;
using UnityEngine;

namespace Spawns
{
    /// <summary>
    /// Seats fans on free cells until there are the current location's FansLevel - 1, since only
    /// fans past the first earn.
    /// </summary>
    public class SpawnFanzone : MonoBehaviour
    {
        public Transform[] Cells;
        public Fan Fan;
        public int CurrentFans;

        void Update()
        {
            // Read every frame, so a level-up takes effect at once.
            if (CurrentFans < GameInfo.current.location[GameInfo.current.CurrentLocation].FansLevel - 1)
            {
                Spawn();
            }
        }

        /// <summary>
        /// Without data, seats a new fan on a random free cell; with data, the saved fan in its cell.
        /// </summary>
        public void Spawn(FanData fanData = null)
        {
            var taken = GetComponentsInChildren<Fan>().Select(f => f.Cell).ToList();
            var free = Enumerable.Range(0, Cells.Length).Where(cell => !taken.Contains(cell)).ToList();
            var cell = fanData?.Cell ?? free[(int)SimpleMath.GetRandomNumber(0, free.Count)];
            var fan = Instantiate(Fan, Cells[cell].position, Quaternion.identity, transform);
            fan.Cell = cell;
            if (fanData == null)
            {
                // Only the fan seated while the count is zero is marked first.
                fan.isFirst = CurrentFans == 0;
            }
            else
            {
                fan.CurrentFan = fanData.Skin;
            }
            // Restored fans also count toward the limit checked in Update.
            CurrentFans++;
        }
    }
}
