/*
 * Exposes the message box service. Inside SelbeLor.Services, this name takes precedence over
 * System.IServiceProvider from the using System directive.
 */
using Zalbezo.CoreUtils.Services.Interfaces;
using SelbeLor;
using Zalbezo.Common.Services;
using Nordenix.Common.WPF.Services;
using Prism.Ioc;
using System;

namespace SelbeLor.Services
{
    public interface IServiceProvider
    {
        Zalbezo.CoreUtils.Services.Interfaces.IMessageBoxService MessageBoxService { get; }
    }
}
