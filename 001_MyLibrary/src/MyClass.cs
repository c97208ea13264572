/*
 * Sets up a key check when constructed by setting the key identifiers, opening the key server and
 * then updating a limit, logging any failure instead of throwing.
 */
using System;
using Ekc;
using MiroTra;

namespace MyLibrary
{
    public class MyClass
    {
        private KeyCheck Kc;

        public MyClass()
        {
            try
            {
                Kc = new KeyCheck();
                Kc.KeyID = 1308174433;
                Kc.ProgramID = 0;
                Kc.ModuleID = 0;
                Kc.KeyLocation = 0;
                bool res = Kc.OpenKeySrv(0);

                // Each false result becomes an exception carrying ErrStr, so the limit update runs
                // only after a successful open.
                if (!res)
                {
                    throw new Exception(Kc.ErrStr);
                }
                res = Kc.UpdateLimitKey(1);
                if (!res)
                {
                    throw new Exception(Kc.ErrStr);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "KeyCheck");
            }
        }

        ~MyClass()
        {
            // Runs when the garbage collector finalizes the object, not at a predictable time.
            Kc.CloseKeySrv(0);
        }
    }
}
