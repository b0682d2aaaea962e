using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Material switcher of an agent's model (Agent.changeMat).
    /// </summary>
    public class ChangeMat : MonoBehaviour
    {
    }
}
