using UnityEngine;

/// <summary>
/// Breaks UnwrappedText into lines on its TextMesh so that no line's half-width exceeds MaxWidth,
/// as measured by the renderer's bounds extents.
/// </summary>
public class SmartTextMesh : MonoBehaviour
{
    public string UnwrappedText;
    public float MaxWidth;

    public void FormatText()
    {
        TextMesh textMesh = GetComponent<TextMesh>();
        Renderer textRenderer = GetComponent<Renderer>();
        string wrapped = string.Empty;
        string line = string.Empty;
        foreach (string word in (UnwrappedText ?? string.Empty).Split(' '))
        {
            string candidate = line.Length == 0 ? word : line + " " + word;
            textMesh.text = candidate;
            if (line.Length > 0 && textRenderer.bounds.extents.x > MaxWidth)
            {
                wrapped += line + "\n";
                line = word;
            }
            else
            {
                line = candidate;
            }
        }
        textMesh.text = wrapped + line;
    }
}
