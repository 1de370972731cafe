/*
 * Keys for preview texts: missing-file and missing-media messages, the publish centre label and
 * button captions.
 */
namespace Brireria.UI.Program.Models
{
    public enum PreviewLanguageKey
    {
        FILE_NOT_FOUND,
        MEDIA_NOT_FOUND,
        PUBLISH_CENTER,
        DELETE_BUTTON_TEXT,
        UP_BUTTON_TEXT,
        DOWN_BUTTON_TEXT,
        TOP_BUTTON_TEXT,
        BOTTOM_BUTTON_TEXT
    }
}
