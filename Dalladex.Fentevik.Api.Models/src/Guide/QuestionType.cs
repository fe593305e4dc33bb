/*
 * Selects whether a question uses one checkbox, several checkboxes or radio buttons.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public enum QuestionType
    {
        SingleCheckbox = 0,
        MultiselectCheckbox = 1,
        Radiobutton = 2
    }
}
