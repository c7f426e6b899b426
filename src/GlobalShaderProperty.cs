/*
 * Holds a shader property name and turns it into an integer ID through Shader.PropertyToID on the
 * first ID read. Later reads return the cached ID.
 */
using UnityEngine;

namespace Skeletomb
{
    public class GlobalShaderProperty
    {
        private bool isSet;
        private int id;

        private string name = string.Empty;

        public GlobalShaderProperty(string name)
        {
            this.name = name;
        }

        public int ID
        {
            get
            {
                if (!isSet)
                {
                    id = Shader.PropertyToID(name);
                    isSet = true;
                }
                return id;
            }
        }
    }
}
