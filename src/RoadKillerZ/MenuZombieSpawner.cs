/*
 * Keeps at most maxzombiecount zombies alive. When there are fewer and no spawn is pending, it
 * schedules one spawn 3 seconds later at a random child point and gives the zombie a running
 * number.
 */
using UnityEngine;


namespace RoadKillerZ
{
    public class MenuZombieSpawner : MonoBehaviour
    {
        Transform[] spawnPoints;

        public GameObject zombie;

        bool isSpawning;

        int number;

        public int maxzombiecount = 5;

        // Use this for initialization
        void Start()
        {
            spawnPoints = GetComponentsInChildren<Transform>();
        }

        // Update is called once per frame
        void FixedUpdate()
        {
            if (!isSpawning && FindObjectsOfType<Zombie>().Length < maxzombiecount)
            {
                Invoke("SpawnNewZombie", 3.0f);
                isSpawning = true;
            }
        }

        void SpawnNewZombie()
        {
            // GetComponentsInChildren also returns this object's own transform at index 0, and the
            // integer Random.Range excludes its upper bound. With 4 entries this picks 1 to 3, so
            // zombies spawn only at child points.
            int randomNumber = Mathf.Min(Random.Range(1, spawnPoints.Length), spawnPoints.Length - 1);
            GameObject zombieInstance = Instantiate(zombie, spawnPoints[randomNumber].position, Quaternion.identity);
            zombieInstance.name = "Zombie " + number.ToString();
            zombieInstance.transform.parent = transform;
            number += 1;

            isSpawning = false;
        }
    }

}
