// Stand-in for the DNTCaptcha.Core library, which is not served. A small working captcha: the
// <dnt-captcha /> tag shows the sum of two random numbers with an answer field, keeps the sum in
// the session, and the validator checks the posted answer against it.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace DNTCaptcha.Core
{
    public class CaptchaComponent
    {
        public string CaptchaInputName { get; set; } = "DNTCaptchaInputText";
    }

    public class DNTCaptchaOptions
    {
        public CaptchaComponent CaptchaComponent { get; } = new CaptchaComponent();

        internal const string SessionKey = "DNTCaptchaSum";
    }

    public interface IDNTCaptchaValidatorService
    {
        bool HasRequestValidCaptchaEntry();
    }

    public class DNTCaptchaValidatorService : IDNTCaptchaValidatorService
    {
        private readonly IHttpContextAccessor _accessor;
        private readonly DNTCaptchaOptions _options;

        public DNTCaptchaValidatorService(IHttpContextAccessor accessor, IOptions<DNTCaptchaOptions> options)
        {
            _accessor = accessor;
            _options = options.Value;
        }

        /// <summary>True when the posted answer equals the sum kept in the session; the sum is used once.</summary>
        public bool HasRequestValidCaptchaEntry()
        {
            HttpContext context = _accessor.HttpContext;
            string expected = context.Session.GetString(DNTCaptchaOptions.SessionKey);
            context.Session.Remove(DNTCaptchaOptions.SessionKey);
            string answer = context.Request.HasFormContentType ? context.Request.Form[_options.CaptchaComponent.CaptchaInputName].ToString() : null;
            return !string.IsNullOrEmpty(expected) && answer?.Trim() == expected;
        }
    }

    /// <summary>&lt;dnt-captcha /&gt;: "a + b =" and the answer field; the sum goes to the session.</summary>
    [HtmlTargetElement("dnt-captcha")]
    public class DNTCaptchaTagHelper : TagHelper
    {
        private readonly IHttpContextAccessor _accessor;
        private readonly DNTCaptchaOptions _options;

        public DNTCaptchaTagHelper(IHttpContextAccessor accessor, IOptions<DNTCaptchaOptions> options)
        {
            _accessor = accessor;
            _options = options.Value;
        }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            int first = RandomNumberGenerator.GetInt32(1, 10), second = RandomNumberGenerator.GetInt32(1, 10);
            _accessor.HttpContext.Session.SetString(DNTCaptchaOptions.SessionKey, (first + second).ToString());
            output.TagName = "span";
            output.TagMode = TagMode.StartTagAndEndTag;
            output.Content.SetHtmlContent($"{first} + {second} = <input type=\"text\" name=\"{_options.CaptchaComponent.CaptchaInputName}\" autocomplete=\"off\" />");
        }
    }

    public static class DNTCaptchaServiceCollectionExtensions
    {
        public static IServiceCollection AddDNTCaptcha(this IServiceCollection services, Action<DNTCaptchaOptions> configure = null)
        {
            services.Configure(configure ?? (_ => { }));
            services.AddHttpContextAccessor();
            services.AddScoped<IDNTCaptchaValidatorService, DNTCaptchaValidatorService>();
            return services;
        }
    }
}
