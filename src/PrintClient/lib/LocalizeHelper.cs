/*
 * Extension method that translates a resource key through the application's resources, returning
 * the key itself when the lookup throws.
 */
using log4net;
using System;

namespace PrintClient.lib {
    
    public static class LocalizeHelper {
        
        private static log4net.ILog logger = LogManager.GetLogger(typeof(LocalizeHelper));
        
        public static string Localize(this string value) {
            try {
                return Properties.Resources.ResourceManager.GetString(value);
            }
            catch(Exception ex) {
                logger.Error(ex.Message, ex);
                // A missing key makes GetString return null, not this fallback.
                return value;
            }
        }
    }
}
