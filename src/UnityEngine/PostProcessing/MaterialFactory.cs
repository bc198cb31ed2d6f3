/*
 * Caches one Material per shader name. Get builds a material the first time a name is requested
 * and returns the cached one after that. Dispose destroys every cached material and empties the
 * cache.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        /// <summary>
        /// Keyed by the full shader name passed to Get.
        /// </summary>
        private Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                // An unknown shader throws, and nothing is cached for it.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name keeps only the text after the last '/', so "Hidden/Bloom" becomes
                // "PostFX - Bloom"; with no slash, LastIndexOf returns -1, so the whole name is
                // kept. DontSave keeps the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            // Editor (in scene) GUI materials like selection silhouette will
            // not be properly cleaned up when exiting play mode. This may cause
            // a few issues.
            // See https://github.com/Unity-Technologies/PostProcessing/issues/11

            foreach (var material in m_Materials.Values)
                GraphicsUtils.Destroy(material);

            // Clearing the cache makes a later Get build fresh materials instead of returning
            // destroyed ones.
            m_Materials.Clear();
        }
    }
}
