/*
 * Extends the base print workflow for a WPF window by putting a localized loading overlay on
 * BaseElement while the file uploads, and removing it when the base workflow calls back with a
 * result. The base class drives the work. This subclass hooks uploadFile to add the adorner, and
 * wraps the callback given to RunWorkFlow to remove the adorner before passing the result on.
 * uploadAfterUserCheck goes straight to this uploadFile, so that path also shows the overlay.
 */
namespace PrintClient.lib {
    using log4net;
    using PrintService;
    using System.Resources;
    using System.Windows;
    using System.ComponentModel;
    using System.IO;
    using WPFUtils;

    public class PrintClientWorkFlow35 : PrintClientWorkFlow {
        
        private log4net.ILog logger = log4net.LogManager.GetLogger(typeof(PrintClientWorkFlow));
        
        public System.Windows.UIElement BaseElement { get; set; }
        
        public PrintClientWorkFlow35(
                    string username, 
                    string password, 
                    string documentName, 
                    Stream File, 
                    string baseLoc, 
                    ResourceManager manager,
                    UIElement element) : base(username, password, documentName, File, baseLoc, manager) {
            // BaseElement must be set before uploadFile runs, because both adorner helpers attach
            // to it.
            BaseElement = element;
        }
        
        public override void RunWorkFlow(PrintService.PrintClientWorkFlow.SuccessAction action) {
            // The upload's result takes the loading overlay away before the action runs, so a
            // failed upload leaves the window free to correct and resubmit.
            base.RunWorkFlow(result => {
                // InvokeIfRequired runs the removal on the element's own thread in case the
                // callback arrives from elsewhere.
                WPFVisualHelper.InvokeIfRequired(BaseElement, removeLoadingAdorner);
                action(result);
            });
        }
        
        public override void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            base.worker_RunWorkerCompleted(sender, e);
        }
        
        public override void uploadAfterUserCheck() {
            logger.Debug(" *** in uploadAfterUserCheck ***");
            uploadFile();
        }
        
        public override void uploadFile() {
            logger.Debug(" *** in uploadfile [PrintClientWorkFlow35] ***");
            // The overlay goes up before the base upload starts, so it covers the window for the
            // whole transfer.
            addLoadingAdorner();
            base.uploadFile();
        }
        
        public override void CheckClientworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            base.CheckClientworker_RunWorkerCompleted(sender, e);
        }
        
        private void addLoadingAdorner() {
            var overlay = WPFVisualHelper.AddAdorner<OverlayAdorner>(BaseElement);
            overlay.DisplayText.Text = LocalizeHelper.Localize("Loading") + " ...";
        }
        
        private void removeLoadingAdorner() {
            WPFVisualHelper.RemoveAdorner<OverlayAdorner>(BaseElement);
        }
    }
}
