/*
 * Lists three kinds of display DPI: effective, angular and raw.
 */
namespace telnevel {
	public enum DpiType {
	    Effective,
	    Angular,
	    Raw,
	}
}
