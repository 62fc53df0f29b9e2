/*
 * A Unity component whose start, per-frame update and Spa1wn methods are empty.
 */
using UnityEngine;

namespace Spawns
{
    public class Spawn : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }

        public void Spa1wn()
        {
        }
    }
}
