/*
 * The choices the model and windows pass around: export mode, clip media type, text clip kind and
 * text display range.
 */
namespace moviecreatormodel
{
    public enum eExportType { eExportConvert, eExportConnect }

    public enum eMediaType { eMediaTypeMovie, eMediaTypeImage, eMediaTypeText }

    public enum eTextClipKind { eTextClipKindText, eTextClipKindTitle, eTextClipKindSpecialthanks, eTextClipKindImage }

    public enum eTextDispRange { eTextDispRangeUndefined }
}
