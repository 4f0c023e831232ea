/*
 * Holds the current language and writes its enum index (Chinese 0, English 1, Japanese 2) as the
 * shader integer "_CL" into each material loaded from "Materials/MultiMat".
 */
using UnityEngine;

public class GameLanguageManager
{
    public enum SupportedLanguage
    {
        Chinese,
        English,
        Japanese
    }



    public SupportedLanguage CurrentLanguage = SupportedLanguage.Chinese;
    Material[] multiMat;

    public GameLanguageManager()
    {
        CurrentLanguage = SupportedLanguage.Chinese;
    }

    public void SetCurrentLanguage(SupportedLanguage language)
    {
        CurrentLanguage = language;
        if (multiMat == null)
        {
            // Loaded on the first call only and reused afterwards.
            multiMat = Resources.LoadAll<Material>("Materials/MultiMat");
        }
        
        foreach (var Mat in multiMat)
        {
            Mat.SetInt("_CL", ((int)CurrentLanguage));
        }

    }
}
