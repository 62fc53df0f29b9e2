/*
 * Spawns sportsmen from a prefab loaded from Resources, either on a timer or from saved athlete
 * data. Each frame, Update reads the cap from the current location and waits while the count has
 * reached it. Otherwise it adds frame time until a random delay between MinSpawnTime and
 * MaxSpawnTime has passed, then spawns.
 */
using Utils;
using Waypoints;
using UnityEngine;

namespace Spawns
{
    public class SpawnPoint : MonoBehaviour
    {
        public float MinSpawnTime = 0.5f;
        public float MaxSpawnTime = 1.5f;
        public int CurrentMaxSprotmans;
        public int CurrentSportmans;
        private float RolledSpawnTime;
        private WaypointFollower PrefabSportman;
        private float CurrentTime;

        void Awake()
        {
            RolledSpawnTime = SimpleMath.GetRandomNumber(MinSpawnTime, MaxSpawnTime);
            CurrentTime = 0f;
            PrefabSportman = Resources.Load<WaypointFollower>("Sportmans/Sportman");
        }

        void Update()
        {
            // The cap is refreshed every frame, so raising AthleteLevel resumes spawning.
            CurrentMaxSprotmans = (int)GameInfo.current.location[GameInfo.current.CurrentLocation].AthleteLevel;
            if (CurrentSportmans >= CurrentMaxSprotmans)
                return;
            if (CurrentTime >= RolledSpawnTime)
            {
                CurrentTime = 0f;
                Spawn();
            }
            else
            {
                // The frame that spawns adds no deltaTime.
                CurrentTime += Time.deltaTime;
            }
        }

        public void Spawn(AthleteData athleteData = null)
        {
            if (athleteData == null)
            {
                var ath = Instantiate(PrefabSportman, transform.position, Quaternion.identity, transform.parent);
                ath.isFirst = CurrentSportmans == 0;
                var rolled = SimpleMath.GetRandomNumber(0f, ath.ChunksLength);
                // The first five spawns (counts 0 to 4) follow chunk 1, and later ones follow a
                // random chunk. For example, a rolled 3.7 truncates to 3.
                ath.Follow(CurrentSportmans < 5 ? 1 : (int)rolled);
                RolledSpawnTime = SimpleMath.GetRandomNumber(MinSpawnTime, MaxSpawnTime);
            }
            else
            {
                // Restoring uses the saved x and y with z at 0, and rolls no new delay.
                var ath = Instantiate(PrefabSportman, new Vector3(athleteData.x, athleteData.y), new Quaternion(athleteData.rx, athleteData.ry, athleteData.rz, athleteData.rw), transform.parent);
                ath.isFirst = false;
                ath.Follow(athleteData.ChunkIndex);
                ath.CurrentFollowIndex = athleteData.FollowIndex;
                ath.GetComponent<Sportman>().CurrentSkin = athleteData.Skin;
            }
            // Both paths count toward the cap.
            CurrentSportmans++;
        }
    }

}
