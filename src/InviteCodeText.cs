/*
 * Writes the local player's ID into the text mesh, replacing "/code" in the template.
 */
using UnityEngine;

public class InviteCodeText : MonoBehaviour
{
    public TextMesh textMesh;
    public string text = "My Code: /code";

    void Start()
    {
        textMesh.text = text.Replace("/code", LocalPlayer.ID);
    }
}
