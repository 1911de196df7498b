using System;

namespace RepGestionBase
{
    /// <summary>
    /// The progress of a run: once a cancel has been asked, the next check ends the work.
    /// </summary>
    class ProgressTraitment
    {
        private volatile bool _Annule;

        public void Annuler()
        {
            _Annule = true;
        }

        public void CancelCheck()
        {
            if (_Annule)
            {
                throw new OperationCanceledException();
            }
        }
    }
}
