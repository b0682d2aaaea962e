using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// The link to the game's master server, kept on the managers' root. This program has no
    /// server and nothing calls the link, so the component only stands on the root.
    /// </summary>
    public class MasterSocket : MonoBehaviour
    {
    }
}
