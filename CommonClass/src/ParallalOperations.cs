/*
 * Serializes access to shared files across threads and processes by guarding each file path with a
 * named system mutex. GetMutextId derives every lock name from the path text, so GetXDocument,
 * SaveXDocument and AcquireMutex all contend for one lock when given the same path string. The two
 * XML helpers take the lock, do one load or save, and release it before returning. AcquireMutex
 * instead hands the held mutex back, and the caller must pass it to ReleaseMutex on the same
 * thread, because a mutex belongs to the thread that acquired it.
 */
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;

namespace CommonClass
{
    public static class ParallalOperations
    {
        static Serilog.ILogger logger = Serilog.Log.Logger;

        /// <summary>
        /// The name depends on the path text alone: backslash, slash, colon and hyphen each become
        /// an underscore, and the Global\ prefix makes the name visible across all sessions on the
        /// machine. For example, C:\data\a-b.xml becomes Global\C__data_a_b.xml, while a relative
        /// spelling of the same file gives a different name and so a different lock.
        /// </summary>
        private static string GetMutextId(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("FileName is null so unable to create mutexId");
            }
            return @"Global\" + fileName.Replace('\\', '_').Replace('/', '_').Replace(':', '_').Replace('-', '_');
        }

        /// <summary>
        /// Returns the loaded document, or null when the name is null, the file does not exist or
        /// loading fails; load errors are logged, not thrown. The existence check runs before the
        /// lock is taken, so if the file is removed in between, Load fails and null is returned.
        /// </summary>
        public static XDocument GetXDocument(string xmlFileName)
        {
            logger.Debug("Inside GetXDocument() method. xmlFileName = {fname}", xmlFileName);
            XDocument xdoc = null;

            if (xmlFileName == null || File.Exists(xmlFileName) == false)
            {
                logger.Error("Error: either fileName is null or doesn't exists.");
                return xdoc;
            }

            string mutextId = GetMutextId(xmlFileName);
            // With initiallyOwned false the constructor only opens or creates the named mutex;
            // ownership comes from WaitOne, and disposal happens after the finally has released
            // it.
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(false, mutextId))
            {
                logger.Debug("Waiting to aquire lock to load xml file {fname}", xmlFileName);
                // Waits without a timeout. If another holder never releases, this call blocks
                // forever. If the holder's process died, WaitOne throws AbandonedMutexException,
                // and this thread still owns the mutex.
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException ex)
                {
                    logger.Warning(ex, "Received AbandonedMutexException while aquiring mutex.");
                }

                try
                {
                    logger.Debug("Lock aquired to load xml file {fname}", xmlFileName);
                    xdoc = XDocument.Load(xmlFileName);
                    logger.Debug("xml file name {fname} successfully loaded.", xmlFileName);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error while loading xml file {fileName}.", xmlFileName);
                }
                finally
                {
                    logger.Debug("Releasing lock, aquired to load xml file {fname}", xmlFileName);
                    mutex.ReleaseMutex();
                }
            } // using (Mutext).

            logger.Debug("Returning from GetXDocument() method. xmlFileName = {fname}", xmlFileName);
            return xdoc;
        }

        /// <summary>
        /// Returns true only when Save completes; a null document or a null, empty or whitespace
        /// name returns false without locking. The file need not exist beforehand, and the lock
        /// name matches GetXDocument's, so a GetXDocument call on the same path string cannot
        /// overlap this save.
        /// </summary>
        public static bool SaveXDocument(XDocument xdoc, string xmlFileName)
        {
            logger.Debug("Inside SaveXDocument() method. xmlFileName = {fname}", xmlFileName);
            bool retVal = false;

            if (xdoc == null || string.IsNullOrWhiteSpace(xmlFileName))
            {
                logger.Error("Unable to save xml file. Either xdoc is nul or filename is null or empty.");
                return retVal;
            }

            string mutextId = GetMutextId(xmlFileName);
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(false, mutextId))
            {
                logger.Debug("Waiting to aquire lock to save xml file {fname}", xmlFileName);
                try
                {
                    mutex.WaitOne();
                }
                catch (AbandonedMutexException ex)
                {
                    logger.Warning(ex, "Received AbandonedMutexException while aquiring mutex.");
                }

                try
                {
                    logger.Debug("Lock aquired to load xml file {fname}", xmlFileName);
                    xdoc.Save(xmlFileName);
                    retVal = true;
                    logger.Debug("xml file name {fname} successfully saved.", xmlFileName);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error while saving xml file {fileName}.", xmlFileName);
                }
                finally
                {
                    logger.Debug("Releasing lock, aquired to save xml file {fname}", xmlFileName);
                    mutex.ReleaseMutex();
                }
            } // using (Mutext).
            logger.Debug("Returning from SaveXDocument() method. xmlFileName = {fname}", xmlFileName);
            return retVal;
        }

        /// <summary>
        /// Acquires a mutex for the given filename. 
        /// </summary>
        /// <param name="filename">Filename is used to create mutex ID.</param>
        /// <returns>Mutex for the supplied filename.</returns>
        /// <remarks>
        /// This method can return null if unknown error occurs. Retry mechanism is not added in this method.
        /// </remarks>
        public static Mutex AcquireMutex(string filename)
        {
            bool haveMutex = false;
            Mutex mutex = null;

            try
            {
                string mutextId = GetMutextId(filename);
                // Opens the mutex if it already exists, otherwise creates it unowned; in both
                // branches ownership is only gained by the wait below.
                if (Mutex.TryOpenExisting(mutextId, out mutex) == false)
                {
                    SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    MutexSecurity mutextSecurity = new MutexSecurity();
                    MutexAccessRule mutexAccessRule = new MutexAccessRule(sid,
                                                                    MutexRights.FullControl,
                                                                    AccessControlType.Allow);
                    mutextSecurity.AddAccessRule(mutexAccessRule);
                    bool isMutexCreated;
                    mutex = new Mutex(false, mutextId, out isMutexCreated);
                }
                logger.Debug("Waiting to aquire lock for file {Fname}", filename);
                try
                {
                    // Waits at most 1000 ms. On timeout, or on any exception in the outer try,
                    // including the ArgumentNullException from a null name, haveMutex stays false
                    // and null is returned; a non-null result means the calling thread owns the
                    // mutex.
                    haveMutex = mutex.WaitOne(1000);
                    if (haveMutex == false)
                    {
                        logger.Debug("Unable to aquire lock for file {Fname}", filename);
                    }
                }
                catch (AbandonedMutexException ex)
                {
                    logger.Warning(ex, "Received AbandonedMutexException while aquiring mutex.");
                    // After AbandonedMutexException the calling thread does own the mutex, so it
                    // counts as acquired.
                    haveMutex = true;
                }
                logger.Debug("Lock aquired for file {Fname}", filename);
            }
            catch (UnauthorizedAccessException uex)
            {
                logger.Error(uex, "UnauthorizedAccessException while aquiring lock for file {FileName}.", filename);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unknown error while aquiring lock for file {FileName}.", filename);
            }

            if (haveMutex == false) return null;
            return mutex;
        }

        /// <summary>
        /// Releases and then disposes, so the mutex cannot be used afterwards; null is ignored,
        /// matching AcquireMutex's failure result. Must run on the acquiring thread, or
        /// ReleaseMutex throws.
        /// </summary>
        public static void ReleaseMutex(Mutex mutex)
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }
    }
}
