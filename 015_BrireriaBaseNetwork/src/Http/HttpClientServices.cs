using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Brireria.Base.Network.Http
{
	public class HttpClientServices
	{
		private readonly ServiceCollection _serviceCollection;

		public ServiceCollection ServiceCollection => _serviceCollection;

		public IHttpClientFactory HttpClientFactory => _serviceCollection.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();

		public HttpClientServices()
		{
			_serviceCollection = new ServiceCollection();
		}
	}

}
