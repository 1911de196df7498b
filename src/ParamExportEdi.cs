/*
 * Holds the export job's cron arguments and business context, read by the exporters.
 */
using fenroLix.TacheCron;
using RepGestionBase;

namespace fenroLix.ExportationEDI
{
    class ParamExportEdi
    {
        public CronArgsExportEDI CronArgsExportEDI;
        public ContexteMetier ContexteMetier;
    }
}
