using Npgsql;

namespace RepGestionBase
{
    /// <summary>
    /// The business context of a run: the open connection that the export reads and numbers
    /// through, and the progress that may cancel it.
    /// </summary>
    class ContexteMetier
    {
        public NpgsqlConnection Connexion;
        public ProgressTraitment ProgressTraitment;
    }
}
