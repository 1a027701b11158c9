/*
 * Watches one directory, not its subdirectories, and reports each changed entry's name to
 * OnChanged with this wrapper as the sender.
 */
using fs=System.IO.FileSystemWatcher;
using System.IO;
namespace PeldeLia {
	public class HCFileSystemWatcher {
		fs MyWatcher=new fs();
		public event VObjectString OnChanged;
		public HCFileSystemWatcher() {
		}
		public void Start(string Dir) {
			MyWatcher.Path=Dir;
			MyWatcher.IncludeSubdirectories=false;
			// Each Start call adds another handler, so a second call reports every change twice.
			MyWatcher.Changed+=MyWatcher_Changed;
			MyWatcher.EnableRaisingEvents=true;
		}
		public bool EnableRaisingEvents {
			get {return MyWatcher.EnableRaisingEvents;}
			set {MyWatcher.EnableRaisingEvents=value;}
		}
		private void MyWatcher_Changed(object sender,FileSystemEventArgs e) {
			if(OnChanged!=null) OnChanged(this,e.Name);
		}
	}
}
