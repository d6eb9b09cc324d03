/*
 * Holds every user-visible text as a fixed key-to-text table and hands it out through GetString,
 * which the windows, message-box helpers and export code all call by key. Some texts are templates
 * or prefixes rather than whole messages. The {0} entry is meant for string.Format, and the caller
 * appends a folder path or an exception message to the entries that end in a colon and a space.
 * The TextSetWindow keys end in eTextClipKind member names because that dialog builds its key by
 * joining a prefix with the enum value's name.
 */
using System.Collections.Generic;

namespace moviecreatormodel
{
    public partial class CNkmMovieCreatorModel
    {
        /// <summary>
        /// The program's string table: every text the views show, by its IDS_ key.
        /// </summary>
        private static readonly Dictionary<string, string> StringTable = new Dictionary<string, string>
        {
            { "IDS_APPLICATION_NAME", "NkmMovieCreator" },
            { "IDS_BUTTON_OK", "OK" },
            { "IDS_BUTTON_CANCEL", "Cancel" },
            { "IDS_WARNING_32BIT_OS", "This is a 32-bit operating system. Long or large movies may fail for lack of memory." },
            { "IDS_DIALOG_SELECT_PURPOSE_NUMBERS_OF_FILES", "Files selected: {0}" },
            { "IDS_DIALOG_SELECT_PURPOSE_CONVERT", "Convert movies" },
            { "IDS_DIALOG_SELECT_PURPOSE_JOINING", "Join movies" },
            { "IDS_DIALOG_SELECT_PURPOSE_CREATE_NEWMOVIE", "Create a new movie" },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CONVERT_1", "There is no movie that can be converted." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CONVERT_2", "Up to 20 movies can be converted at once." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_1", "Joining needs at least two movies." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_2", "These movies cannot be joined." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_21", "Movies can be joined only when they all have" },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_22", "the same video codec, frame size and frame rate." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_JOINING_3", "Up to 20 movies can be joined at once." },
            { "IDS_ERROR_MESSAGE_SELECT_PURPOSE_DIALOG_CREATE_NEWMOVIE", "A new movie holds up to 20 movies and 200 images." },
            { "IDS_ERROR_MESSAGE_TOO_SMALL_SIZE", "This movie is smaller than 640x424 and cannot be used." },
            { "IDS_ERROR_MESSAGE_TOO_LONG_FILE_NAME", "This file's path is too long and cannot be used." },
            { "IDS_ERROR_MESSAGE_MISSING_FILE", "This file cannot be found." },
            { "IDS_ERROR_MESSAGE_TRIM_RANGE", "The out point must be after the in point." },
            { "IDS_ERROR_MESSAGE_OUTPUT_FOLDER_NOT_FOUND", "The output folder does not exist: " },
            { "IDS_ERROR_MESSAGE_OUTPUT_IS_SOURCE", "An output file would overwrite a source movie." },
            { "IDS_MAIN_PLAY", "Play" },
            { "IDS_MAIN_ADD_TITLE", "Add title" },
            { "IDS_MAIN_ADD_CREDITS", "Add credits" },
            { "IDS_DIALOG_TRIM_TITLE", "Trim" },
            { "IDS_DIALOG_TRIM_IN", "In" },
            { "IDS_DIALOG_TRIM_OUT", "Out" },
            // TextSetWindow's titles, keyed by the eTextClipKind name.
            { "IDS_DIALOG_TEXT_SET_eTextClipKindText", "Edit text" },
            { "IDS_DIALOG_TEXT_SET_eTextClipKindTitle", "Edit title" },
            { "IDS_DIALOG_TEXT_SET_eTextClipKindSpecialthanks", "Edit credits" },
            { "IDS_DIALOG_TEXT_SET_eTextClipKindImage", "Edit image text" },
            { "IDS_DIALOG_TEXT_SET_BGCOLOR", "Background colour..." },
            { "IDS_DIALOG_EXPORT_BROWSE", "Browse..." },
            { "IDS_DIALOG_EXPORT_EXPORT", "Export" },
            { "IDS_DIALOG_EXPORT_RUNNING", "Exporting..." },
            { "IDS_DIALOG_EXPORT_DONE", "Done." },
            { "IDS_DIALOG_EXPORT_FAILED", "Export failed: " },
        };

        /// <summary>
        /// Looks a key up exactly and case-sensitively, since the table uses the default string
        /// comparer. An unknown key throws KeyNotFoundException instead of returning a fallback, so
        /// a key built at run time, such as the TextSetWindow prefix plus a renamed eTextClipKind
        /// member, throws here.
        /// </summary>
        public string GetString(string strKey)
        {
            // A null key makes the indexer throw ArgumentNullException.
            return StringTable[strKey];
        }
    }
}
