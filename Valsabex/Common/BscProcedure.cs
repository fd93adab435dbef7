using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Valsabex.Common
{
   public class BscProcedure
   {
      readonly Action<BscProcedure> m_Configure;
      string m_Caption;
      string m_ToolTip;
      readonly Guid m_Key;

      public event BscEventHandler.SimpleKey OnCaptionChanged;
      public event BscEventHandler.SimpleBool OnEnableChanged;
      public event BscEventHandler.SimpleKey OnTooltipChanged;
      public event BscEventHandler.SimpleBool OnVisibleChanged;


      bool m_IsEnable = true;
      bool m_IsVisible = true;

      public enum eVisibility
      {
         Panel = 0x01,
         Context = 0x02,
         PanelAndContext = 0x03
      }

      public List<BscProcedure> ChildOperations { get; } = new List<BscProcedure>();

      public BscProcedure.eVisibility Visibility { get; set; } = BscProcedure.eVisibility.Panel;

      public BscProcedure(StdProcedure pProcedure)
      {
         Procedure = pProcedure;
         m_Key = Guid.NewGuid();
      }

      public BscProcedure(
          StdProcedure pProcedure,
          string pCaption,
          string pToolTip,
          Image pImage)
      {
         Procedure = pProcedure;
         m_Key = Guid.NewGuid();
         Caption = pCaption;
         ToolTip = pToolTip;
         Image = pImage;
      }

      public BscProcedure(
          StdProcedure pProcedure,
          string pCaption,
          string pToolTip,
          Image pImage,
          Action<BscProcedure> pConfigFunction,
          Keys? pFuncKey,
          BscProcedure.eVisibility? pVisibility,
          Keys pModifier = Keys.Control)
      {
         Procedure = pProcedure;
         m_Key = Guid.NewGuid();
         Caption = pCaption;
         ToolTip = pToolTip;
         Image = pImage;
         m_Configure = pConfigFunction;
         Shortcut = pFuncKey.GetValueOrDefault();
         Visibility = pVisibility.GetValueOrDefault(eVisibility.Panel);
         Modifier = pModifier;
      }

      public BscProcedure(
          StdProcedure pProcedure,
          Keys pShortcut,
          Keys pModifier = Keys.Control)
      {
         Procedure = pProcedure;
         Shortcut = pShortcut;
         m_Key = Guid.NewGuid();
         Modifier = pModifier;
      }



      public void Configure()
      {
         if (m_Configure != null) { m_Configure(this); }
      }

      public void Execute()
      {
         if (Procedure != null) { Procedure(); }
      }

      public bool IsVisible(BscProcedure.eVisibility pVisibility)
      {
         return Visible && (Visibility & pVisibility) == pVisibility;
      }

      public bool IsConfigurable
      {
         get { return m_Configure != null; }
      }

      public bool IsParent
      {
         get { return ChildOperations.Count > 0; }
      }

      public Guid Key => m_Key;

      public string KeyString => Key.cStrNull();

      public Keys Shortcut { get; }

      public Keys Modifier { get; }

      public string Caption
      {
         get { return m_Caption; }
         set
         {
            if ((OnCaptionChanged != null) && (!string.Equals(m_Caption, value)))
            { OnCaptionChanged(value); }
            m_Caption = value;
         }
      }

      public bool Enable
      {
         get { return m_IsEnable; }
         set
         {
            if (OnEnableChanged != null && m_IsEnable != value)
            { OnEnableChanged(value); }
            m_IsEnable = value;
         }
      }

      public Image Image { get; set; }

      public StdProcedure Procedure { get; set; }

      public string ToolTip
      {
         get { return m_ToolTip; }
         set
         {
            if (OnTooltipChanged != null)
               OnTooltipChanged(value);
            m_ToolTip = value;
         }
      }

      public bool Visible
      {
         get { return m_IsVisible; }
         set
         {
            if (OnVisibleChanged != null && m_IsVisible != value)
               OnVisibleChanged(value);
            m_IsVisible = value;
         }
      }
   }
}
