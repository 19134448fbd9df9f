using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class CreateFogMask : MonoBehaviour
    {
        public ComputeShader Shader;

        public Material Material;

        public RawImage MapImage;

        int createKernel;

        int clearKernel;

        RenderTexture renderTexture;

        public void Init()
        {
            renderTexture = new RenderTexture(4096, 4096, 24);
            renderTexture.enableRandomWrite = true;
            renderTexture.Create();

            //The shader graph utilizes this texture on the material
            Material.SetTexture("_FogTex", renderTexture);

            createKernel = Shader.FindKernel("Create");
            clearKernel = Shader.FindKernel("Clear");

            Shader.SetTexture(createKernel, "Mask", renderTexture);
            Shader.SetTexture(clearKernel, "Mask", renderTexture);

        }
        public void ClearMask()
        {
            Shader.Dispatch(clearKernel, renderTexture.width / 8, renderTexture.height / 8, 1);
        }

        public void CreateMask(Vector2[] visitedPoints, float brushRadius)
        {

            // Create input buffer to the shader
            ComputeBuffer vpBuffer = new ComputeBuffer(visitedPoints.Length, sizeof(float) * 2);

            // Set the points that have been touched
            vpBuffer.SetData(visitedPoints);

            // Send to the GPU
            Shader.SetBuffer(createKernel, "VisitedPoints", vpBuffer);

            // Set the shader variables; i.e. radius
            Shader.SetFloat("Radius", brushRadius);

            // Run the shader
            Shader.Dispatch(createKernel, renderTexture.width / 8, renderTexture.height / 8, 1);

            // Release the buffer to avoid memory leak
            vpBuffer.Release();
        }
    }
}
