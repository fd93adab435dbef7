// Krótka nazwa "gm" dla GenericMethods we wszystkich plikach biblioteki (PasswordManager deklaruje ją sam).
global using gm = Valsabex.Common.GenericMethods;
