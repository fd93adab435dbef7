// Krátký název "gm" pro GenericMethods, jako v knihovně Valsabex (Definition.cs jej používá).
global using gm = Valsabex.Common.GenericMethods;
