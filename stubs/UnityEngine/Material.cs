// Stand-in for the engine's material: a shader, a main texture, a render queue and named colours.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            renderQueue = 2000;
            if (shader != null) name = shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            name = source.name;
        }

        public void SetColor(string name, Color color) { colors[name] = color; }

        public Color GetColor(string name)
        {
            Color color;
            return colors.TryGetValue(name, out color) ? color : new Color(0f, 0f, 0f, 0f);
        }
    }
}
