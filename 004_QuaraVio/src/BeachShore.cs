/*
 * Pushes the inspector colors and wave offsets into the shore material's shader every frame, in
 * edit mode as well as at play time.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BeachShore : MonoBehaviour
{
    public float wavePosition;
    public float WaveFoamHorizontalPos;

    public Color waterColor = Color.blue;
    public Color wetSandColor;
    public Color WaveFoamColor = Color.white;

    public Vector2 maskOffset;

    Material shoreMaterial;
    Renderer rendererComponent;

    public Renderer RendererComponent
    {
        get {
            if(rendererComponent == null) {
                rendererComponent = GetComponent<Renderer>();
            }

            return rendererComponent;
        }
    }

    public Material ShoreMaterial
    {
        get {
            if(shoreMaterial == null) {
                // In play mode Renderer.material gives this renderer its own instance. In edit
                // mode sharedMaterial is used instead, so changes go into the material asset and
                // no extra instances pile up in the scene.
                if (Application.isPlaying) {
                    // For runtime use a copy of the material
                    shoreMaterial = RendererComponent.material;
                } else {
                    shoreMaterial = RendererComponent.sharedMaterial;
                }
            }

            return shoreMaterial;
        }
    }

    void Update()
    {
        ShoreMaterial.SetColor("_WaterColor", waterColor);
        ShoreMaterial.SetColor("_WetSandColor", wetSandColor);
        ShoreMaterial.SetColor("_WaveFoamColor", WaveFoamColor);


        // Reads the current offsets and rewrites only the axes driven here. wavePosition moves the
        // foam and the color mask vertically together, while the color mask keeps its own x.
        Vector2 offset = ShoreMaterial.GetTextureOffset("_WaveFoam");
        offset.x = WaveFoamHorizontalPos;
        offset.y = wavePosition;

        Vector2 offset2 = ShoreMaterial.GetTextureOffset("_ColorMask");
        offset2.y = wavePosition;

        ShoreMaterial.SetTextureOffset("_WaveFoam", offset);
        ShoreMaterial.SetTextureOffset("_ColorMask", offset2);

        Vector2 offset3 = maskOffset;
        ShoreMaterial.SetTextureOffset("_Mask", offset3);
    }
}
