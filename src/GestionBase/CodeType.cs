namespace GestionBase
{
    /// <summary>
    /// The kinds of code of an item, as the code table's type column holds them.
    /// </summary>
    enum CodeType
    {
        CodeBarre = 1,
    }
}
