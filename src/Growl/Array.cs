using System.Linq;
using UnityEngine;

namespace Growl
{
    public class Array : MonoBehaviour
    {
        public Animation[] refs;

        /// <summary>
        /// Shows the preset of that name and hides the others; the name is looked up when this is called.
        /// </summary>
        public void TriggerArray(string name)
        {
            var preset = AudioSequenceDriver.predefinedArrays.FirstOrDefault(p => p.name == name);
            if (preset == null)
            {
                Debug.Log("No predefined array named " + name);
                return;
            }

            foreach (var p in AudioSequenceDriver.predefinedArrays)
                p.gameObject.SetActive(p == preset);
        }

        public void RestartAllRefs(float beat)
        {
            foreach (var r in refs)
            {
                r.Stop();
                r.Play();
            }
        }
    }
}
