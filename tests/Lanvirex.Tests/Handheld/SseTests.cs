using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>Server-sent events: the stock check before a transfer streams its steps and ends with the outcome.</summary>
public class SseTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task StockCheckStreamEndsWithTheReasonWhenTheBillIsGone()
    {
        var response = await app.Client.GetAsync("/api/sse/syncInv/_StkTransfer/1/client1");
        Assert.Equal("text/event-stream", response.Content.Headers.ContentType?.MediaType);
        var body = await response.Content.ReadAsStringAsync();
        Assert.Contains("event: connected", body);
        Assert.Matches("event: end\\s+data: .*Pda1004", body);
    }
}
