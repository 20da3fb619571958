using UnityEngine;

namespace Growl
{
    /// <summary>
    /// Marks one preset of the array, known by its GameObject's name.
    /// </summary>
    public class PredefinedArray : MonoBehaviour
    {
    }
}
