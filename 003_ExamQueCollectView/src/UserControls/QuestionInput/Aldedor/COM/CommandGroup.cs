/*
 * Exposes one static Guid named as the MSHTML command group identifier.
 */
using System;

namespace ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM
{
    class CommandGroup
    {
        // CGID_MSHTML -- {DE4BA900-59CA-11CF-9592-444553540000}
        public static Guid CGID_MSHTML = new Guid("de4ba900-59ca-11cf-9592-444553540000");
    }
}
