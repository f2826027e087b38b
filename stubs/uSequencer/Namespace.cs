// Stand-in for uSequencer's old namespace `uSequencer`, which the scripts still import; its types now live in WellFired.
namespace uSequencer {
	static class NamespaceMarker {
	}
}
