using System;
using System.Net.Http;
using Xunit;

public class WebService1Tests
{
    [Fact]
    public void HelloWorldAnswersOverSoap()
    {
        Assert.Equal("Hello World", Soap.Result("WebService1.asmx", "HelloWorld"));
    }

    [Fact]
    public void AnErrorInARequestIsMailedByGlobal()
    {
        var page = "missing-" + Guid.NewGuid().ToString("N") + ".aspx";
        var response = Soap.Client.GetAsync(page).Result;
        Assert.Equal(404, (int)response.StatusCode);
        var mail = Soap.WaitForMail("Subject: Belvovex Fehler", page);
        Assert.NotNull(mail);
        Assert.Contains("To: error-report@mail.example", mail);
    }
}
