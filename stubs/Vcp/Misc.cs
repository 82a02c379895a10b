// Stand-in for small framework services: dependency markers, GUID generation and stream content.
namespace Ixtetor.Vcp.DependencyInjection
{
    /// <summary>
    /// Marks a class that is registered as a scoped service.
    /// </summary>
    public interface IScopedDependency
    {
    }
}

namespace Ixtetor.Vcp.Guids
{
    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SimpleGuidGenerator : IGuidGenerator
    {
        public Guid Create() => Guid.NewGuid();
    }
}

namespace Ixtetor.Vcp.Content
{
    public interface IRemoteStreamContent
    {
        string? FileName { get; }

        string ContentType { get; }

        Stream GetStream();
    }

    public class RemoteStreamContent(Stream stream, string? fileName = null, string contentType = "application/octet-stream") : IRemoteStreamContent
    {
        public string? FileName { get; } = fileName;

        public string ContentType { get; } = contentType;

        public Stream GetStream() => stream;
    }
}

namespace System
{
    public static class VcpStringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value);
    }
}
