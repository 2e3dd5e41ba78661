/*
 * Lists the three modes a wizard can be in: Sections, Categories and Template.
 */
namespace DynamicTemplateMaker.Logic
{
    public enum WizardMode
    {
        Sections,
        Categories,
        Template
    }
}
