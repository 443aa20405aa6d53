/*
 * At start, appends one extra material to this object's renderer that uses the ID shader and
 * carries IdColor, keeping every existing material in place.
 */
using UnityEngine;
using System.Linq;


[RequireComponent(typeof(Renderer))]
public class ObjectID : MonoBehaviour
{
	public Color IdColor;
	// Use this for initialization
	void Start()
	{
        var renderer = GetComponent<Renderer>();
        var materials = renderer.materials.ToList();
        var idMaterial = new Material(Shader.Find("prinevia/IDShader"));
        idMaterial.SetColor("_ID_Color", IdColor);
        materials.Add(idMaterial);
        renderer.materials = materials.ToArray();
	}
}
