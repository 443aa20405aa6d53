using UnityEngine;

namespace RoadKillerZ
{
    /// <summary>
    /// Marks a vehicle as AI-driven and holds its nitro supply.
    /// </summary>
    public class TestAI : MonoBehaviour
    {
        public float totalNitro;
    }
}
