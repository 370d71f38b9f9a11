/*
 * Switches the material on a set of card images between the default and two materials assigned in
 * the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardShader : MonoBehaviour {

    public enum Type {
        Normal,
        GrayScale,
        OldBlue,
    }

    [SerializeField]
    Material oldBlueShader;
    [SerializeField]
    Material grayScaleShader;
    Dictionary<Type, Material> shaders = new Dictionary<Type, Material>();

    [SerializeField]
    Image[] CardImages;

    void Awake() {
        // Normal maps to null, which returns an Image to its default UI material. SetShader needs
        // Awake to have run; before that the dictionary is empty and the lookup throws.
        shaders = new Dictionary<Type, Material>
        {
            { Type.Normal, null },
            { Type.GrayScale, grayScaleShader },
            { Type.OldBlue, oldBlueShader }
        };
    }

    public void SetShader(Type type) {
        foreach (var cardImage in CardImages) {
            cardImage.material = shaders[type];
        }
    }

    public void ClearShader() {
        foreach (var cardImage in CardImages) {
            cardImage.material = null;
        }
    }
}
