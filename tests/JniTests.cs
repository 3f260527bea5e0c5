using Xunit;

/// <summary>JniHelper calls a static Java method by name and the signature it builds.</summary>
public class JniTests
{
    [Fact]
    public void JniHelperReturnsAnIntAStringABoolAndNothing()
    {
        Assert.Equal(42, JniHelper.CallJniStaticMethod<int>("java/lang/Integer", "parseInt", "42"));
        Assert.Equal("7", JniHelper.CallJniStaticMethod<string>("java/lang/String", "valueOf", 7));
        Assert.True(JniHelper.CallJniStaticMethod<bool>("java/lang/Boolean", "parseBoolean", "TRUE"));
        Assert.Null(JniHelper.CallJniStaticMethod<Void>("java/lang/System", "gc"));
    }
}
