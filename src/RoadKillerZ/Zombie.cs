using UnityEngine;

namespace RoadKillerZ
{
    /// <summary>
    /// A zombie; killed, it is knocked away from the hit and removed shortly after.
    /// </summary>
    public class Zombie : MonoBehaviour
    {
        public void KillZombie(float Force, Vector3 Point)
        {
            // A dead zombie no longer blocks rays or takes hits while it flies off.
            GetComponent<Collider>().enabled = false;

            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb)
                rb.AddExplosionForce(Force, Point, 10f);

            // Removed two seconds later, once it has flown off.
            Destroy(gameObject, 2f);
        }
    }
}
