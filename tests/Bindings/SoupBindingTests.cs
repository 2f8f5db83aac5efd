using Soup;

namespace BrareRio.Tests.Bindings;

/// GirCore's module start-up is not safe from two threads at once, so the binding tests run one
/// after the other.
[Collection("Native bindings")]
public class SoupBindingTests
{
    public SoupBindingTests() => Soup.Module.Initialize();

    [Fact]
    public void A_copied_header_list_outlives_the_wrapper_it_came_from()
    {
        // WebKit hands request headers out as an owned copy of a handle it does not own.
        var original = MessageHeaders.New(MessageHeadersType.Request);
        original.Append("Accept", "text/html");
        original.Append("accept", "application/json");

        var copy = new MessageHeaders(original.Handle.OwnedCopy());
        original.Dispose();

        Assert.Equal("text/html, application/json", copy.GetList("Accept"));
        Assert.Null(copy.GetList("Cookie"));
    }

    [Fact]
    public void A_pointer_is_wrapped_as_its_most_derived_bound_class()
    {
        string file = Path.GetTempFileName();
        using var fileName = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(file);
        // A new native jar that no wrapper knows yet, as a signal argument would arrive.
        nint ptr = Soup.Internal.CookieJarText.New(fileName, true);

        var wrapped = (CookieJar) GObject.Internal.InstanceWrapper.WrapHandle<CookieJar>(ptr, true);

        Assert.IsType<CookieJarText>(wrapped);
        wrapped.Dispose();
        File.Delete(file);
    }
}
