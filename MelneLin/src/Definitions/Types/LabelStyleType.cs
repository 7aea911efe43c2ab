/*
 * Text styles for labels: three heading sizes, body variants, badge, table cell title and details,
 * and snackbar, with H4 as 0.
 */
namespace MelneLin.Definitions.Types
{
    public enum LabelStyleType
    {
        H4,
        H5,
        H6,
        BodySmall,
        Body,
        BodyBoldSmall,
        BodyBold,
        BodySecondary,
        BodySecondaryLarge,
        Badge,
        TableCellTitle,
        TableCellDetails,
        Snackbar,
    }
}
