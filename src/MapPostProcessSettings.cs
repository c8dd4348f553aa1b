/*
 * An asset, made from the editor's create menu, that holds one map's post-processing inputs: two
 * lookup textures, a dirt texture, and a colour effect toggle with its intensity.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu(fileName = "Data", menuName = "Maps/Post Process settings", order = 1)]
public class MapPostProcessSettings : ScriptableObject
{
    public Texture AmplifyLutTexture;
    public Texture AmplifyLutBlendTexture;

    [Header("Dirtness Postprocess")]
    public Texture DirtnessTexture;

    [Header("Amplify Color Postprocess")]
    public bool AmplifyColor = true;
    public float AmplifyIntencity = 0.35f;
}
