/*
 * Word-wraps a TextMesh to a width by measuring its renderer. First every space becomes a line
 * break, and each original newline is parked as a tab. Then, from left to right, each break is
 * turned back into a space and kept only while the rendered width stays within the limit. Text
 * between '<' and '>' is skipped in the first pass, so spaces inside rich-text tags are never
 * broken.
 */
using System;
using UnityEngine;

public class StringUtils
{
    #region Public

    public static void setTextAndBreakToFitWidth(TextMesh TextObject, string Text, float Width)
    {
        TextObject.text = string.Empty;

        char[] Letters = Text.ToCharArray();

        doBreakLines(ref Letters);
        doRecoverLines(TextObject, ref Letters, Width);
    }

    #endregion

    #region Private

    private static void doBreakLines(ref char[] String)
    {
        for (int i = 0; i < String.Length; i++)
        {
            if (String[i] == '<')
            {
                while (i < String.Length && String[i] != '>') i++;
            }
            else if (String[i] == ' ')
            {
                String[i] = '\n';
            }
            else if(String[i] == '\n')
            {
                String[i] = '\t';
            }
        }
    }

    private static void doRecoverLines(TextMesh TextObject,
                                       ref char[] String,
                                       float Width)
    {
        Renderer RendererObject = TextObject.GetComponent<Renderer>();

        TextObject.text = new string(String);
        // With every space broken, the bounds equal the widest single word, so the limit is raised
        // to at least that width plus one. For example, a limit of 3 with a widest word of 5
        // becomes 6.
        Width = Mathf.Max(Width, RendererObject.bounds.size.x + 1);

        for (int i = 0; i < String.Length; i++)
        {
            // Original newlines come back here. A tab already present in the input also becomes a
            // line break.
            if (String[i] == '\t')
            {
                String[i] = '\n';
            }
            else if (String[i] == '\n')
            {
                String[i] = ' ';
                TextObject.text = new string(String);

                // Each join is measured on the rendered text. If it overflows, the break is put
                // back, which starts a new line at that word.
                if (RendererObject.bounds.size.x > Width) String[i] = '\n';
            }
        }

        TextObject.text = new string(String);
    }

    #endregion
}
