namespace RepClient
{
    /// <summary>
    /// A brand of the supplier, with the EDI identification of the supplier for that brand.
    /// </summary>
    class Marque
    {
        public string IdentificationDuFournisseur;
    }
}
