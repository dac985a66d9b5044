/*
 * Hands out an HttpClientHandler from which HttpClient instances can be built.
 */
using System.Net.Http;

namespace AutoGRAPHMobile.Dependency {
	public interface INativeHttpClientHandlerProvider {
		HttpClientHandler Get();
	}
}
