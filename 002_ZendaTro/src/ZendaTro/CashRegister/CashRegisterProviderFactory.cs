/*
 * Maps a cash register provider enum value to a concrete provider and builds that provider once,
 * in the constructor; Create then returns that same instance on every call. Only HuginT300_TCIP is
 * registered, so any other value, Undefined included, throws NotSupportedException before anything
 * is built.
 */
using System;
using System.Collections.Generic;
using ZendaTro.CashRegister.Providers.Hugin;

namespace ZendaTro.CashRegister
{
    public class CashRegisterProviderFactory
    {
        private ICashRegisterProvider _serviceProvider;
        private static readonly Dictionary<Types.CashRegisterProvider, Type> _providerTypes = new Dictionary<Types.CashRegisterProvider, Type>()
        {
            {Types.CashRegisterProvider.HuginT300_TCIP, typeof(Providers.Hugin.Hugin) }
        };

        #region Constructors
        public CashRegisterProviderFactory(Types.CashRegisterProvider provider)
        {
            if (_providerTypes.ContainsKey(provider) == false)
            {
                throw new NotSupportedException("provider not supported");
            }

            // The dictionary check above only rejects unknown values; the instance is made by this
            // explicit branch, not from the stored Type, so a new dictionary entry with no branch
            // here leaves Create returning null.
            if (provider == Types.CashRegisterProvider.HuginT300_TCIP)
            {
                this._serviceProvider = new Providers.Hugin.Hugin();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// initialize cash register instance according to type
        /// </summary>
        /// <returns></returns>
        public ICashRegisterProvider Create()
        {
            // Every call hands back the one instance built in the constructor, so callers share
            // it.
            return this._serviceProvider;
        }
        #endregion
    }
}
