namespace PeldeLia.Languages
{
    /// <summary>
    /// The interface languages; each name is also the name of its word file.
    /// </summary>
    public enum LanguageNames { Unknown, Arabic, Bulgarian, ChineseSimplified, Czech, Danish, Dutch, Estonian, Finnish, French, German, Greek, Hindi, Hungarian, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Persian, Polish, Portuguese, Romanian, Russian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, USEnglish, Vietnamese }
}
