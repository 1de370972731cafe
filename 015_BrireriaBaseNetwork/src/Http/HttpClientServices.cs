/*
 * Holds a dependency-injection service collection and resolves an IHttpClientFactory from it on
 * first use.
 */
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Brireria.Base.Network.Http
{
	public class HttpClientServices
	{
		private readonly ServiceCollection _serviceCollection;

		public ServiceCollection ServiceCollection => _serviceCollection;

		private IHttpClientFactory _httpClientFactory;

		/// <summary>
		/// The provider is built once and the factory cached, so registrations added to
		/// ServiceCollection afterwards are not seen; GetRequiredService throws if no factory was
		/// registered.
		/// </summary>
		public IHttpClientFactory HttpClientFactory => _httpClientFactory ?? (_httpClientFactory = _serviceCollection.BuildServiceProvider().GetRequiredService<IHttpClientFactory>());

		public HttpClientServices()
		{
			_serviceCollection = new ServiceCollection();
		}
	}

}
