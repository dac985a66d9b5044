/*
 * Paired Start and Stop calls bound the time the receiver is active.
 */
namespace AutoGRAPHMobile.Dependency {
	public interface ISmsOneTimeCodeReceiver {
		void Start();
		void Stop();
	}
}
